using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// Implements all access to ZIP archives. Read-only access to archives using the
	/// native function of the <c>zlib</c> library.
	/// </summary>
	/// <example>
	/// <code><![CDATA[
	/// ArchiveInfo info = ...;
	/// using (var archive = new ZipExtractor(info))
	///     foreach (IFile file in archive.GetFiles())
	///         {
	///         :
	///         }
	/// ]]></code>
	/// </example>
	internal sealed class ZipExtractor : ZipArchiveBase
	{
		#region Methods

		/// <summary>
		/// Initializes the class and open the archive.
		/// </summary>
		public ZipExtractor (ArchiveInfo archiveInfo) : base (new ZipArchiveData (archiveInfo, new ZipReadableArchiveData()))
		{
		}

		/// <summary>
        /// Open a file in read mode.
        /// </summary>
		public IFile GetFile (ZipArchivedFileInfo fileInfo)
		{
			// Only the position and index from the stored info are used to reach the entry later,
			// so no directory scan is needed here; the archive is the file's parent, since the
			// name in the stored info is the entry's path from the archive's root.
			ThrowIfDisposed ();
            return new ZipReadableFile (this, this, fileInfo);
        }

        /// <summary>
        /// Gets the fileinfo for all entries in the archive.
        /// </summary>
        /// <returns></returns>
        public IDictionary<string, ZipArchivedFileInfo> GetFileInfos ()
        {
            // Ensures the archive structure has been read before the file list is enumerated.
            ScanOnce();

            // Keyed by entry name, so a later entry with the same name overwrites an earlier one.
            Dictionary <string, ZipArchivedFileInfo> fileInfos = new Dictionary <string, ZipArchivedFileInfo>();
            foreach (var archivedFile in GetFiles())
            {
                // The cast holds only while GetFiles yields files built by
                // ZipReadableDirectory.
                ZipReadableFile file = (ZipReadableFile) archivedFile;
                fileInfos[file.Name] = file.FileInfo;
            }
            return fileInfos;
        }

        /// <summary>
        /// Structure of the archive is not yet in the memory. Reat this structure and return it.
        /// </summary>
        /// <returns></returns>
        protected override IDirectory Scan ()
		{
			// Scanning moves the native cursor, so an entry left open would no longer match the
			// cursor position.
			CloseCurrentFile();

			// Select first file.
			// Repetetive read all files and build the directory structure as we go along
			int err = NativeMethods.UnzGoToFirstFile (ArchiveHandle);
			// The directory is built before the loop so that it can be disposed if any entry
			// fails.
			ZipReadableDirectory rootDirectory = new ZipReadableDirectory ();
			try
			{
				do
					{
					// The first check covers the UnzGoToFirstFile result; later passes check
					// UnzGoToNextFile.
					if (err < 0)
						throw new InvalidOperationException ("Could not locate the next zip entry.");

					// read the name of the current zip file
					byte[] namebuf = new byte [512];
		            ZlibDllWrapper.UnzipFileInfo info;
					// Names longer than the 512-byte buffer are cut to the bytes that fit; extra
					// field and comment are not requested.
					if (NativeMethods.UnzGetCurrentFileInfo (ArchiveHandle,
					                                         out info, namebuf, 512,
					                                         IntPtr.Zero, 0,
					                                         IntPtr.Zero, 0) < 0)
						throw new InvalidOperationException ("Could not read the name of the current zip entry.");

					// Create the full path and build it up
					string name = Encoding.UTF8.GetString (namebuf, 0, Math.Min ((int) info.SizeFilename, namebuf.Length));
					// Entries with an empty name are skipped but still advance the cursor.
					if (name.Length > 0)
						{
						// A name like "a/b/c.xml" splits into three parts, so BuildUp creates
						// directories "a" and "b" for file "c.xml".
						string[] path = name.Split (ZlibDllWrapper.PathSeparators, StringSplitOptions.None);
						// Convert.ToInt64 throws OverflowException when the unsigned size does not
						// fit a long.
						long fileSize = Convert.ToInt64 (info.UncompressedSize);
						DateTime lastModified;
						
						try
							{
							lastModified = DateTimeConversion.ToDateTime (info.DosDate);
							}
						catch (ArgumentOutOfRangeException)
							{
							// This exception can be thrown, if the zip-File was not correctly formatted.
							// Usually, the zip-Framework does not required correct time formatting, but
							// in the DateTimeConversion it is required.
							// Since we do not need this information, we just ignore this error.
							lastModified = DateTime.MinValue;
							}
						
						// Each file built here reads the cursor position, so this call must come
						// before UnzGoToNextFile.
						rootDirectory.BuildUp(this, path, lastModified, fileSize);
						}
					// Any result other than UNZ_END_OF_LIST_OF_FILE repeats the loop, and a
					// negative one is raised at the top of the next pass.
					err = NativeMethods.UnzGoToNextFile(ArchiveHandle);
					}
				while (err != NativeMethods.UNZ_END_OF_LIST_OF_FILE);
				}
			catch
				{
				((IDisposable) rootDirectory).Dispose();
				// The partly built directory is disposed, and then the original exception is
				// rethrown unchanged.
				throw;
				}

            return rootDirectory;
		}

		/// <summary>
		/// Close current file in ZIP archive.
		/// </summary>
		protected override int CloseFileInZip()
		{
			// Returns the native status code; callers decide what a negative value means.
			return NativeMethods.UnzCloseCurrentFile (ArchiveHandle);
		}

        /// <summary>
        /// Internal method for closing a ZIP archive.
        /// </summary>
        /// <returns></returns>
        protected override int CloseZip()
        {
            try
                {
                // An ApplicationException during close is turned into the success code 0, so
                // disposal does not throw.
                return NativeMethods.UnzClose(ArchiveHandle);
                }
            catch (System.ApplicationException)
                {
                return 0;
                }
        }
		#endregion Methods

		/// <summary>
        /// Contains native functions in zlib for accessing unzip archives
		/// </summary>
		private static class NativeMethods
		    {
			/// <summary>
			/// Result code signalling that there is no further entry in the archive.
			/// </summary>
			internal const int UNZ_END_OF_LIST_OF_FILE = -100;

			/// <summary>
			/// Closes the current unzip file.
			/// </summary>
			/// <param name="handle">A zip archive handle from <see cref="ZlibDllWrapper.UnzOpen" />.</param>
			/// <returns><c>0</c> upon successful operation.</returns>
			[DllImport("zlib128-tia.dll",
				EntryPoint = "unzCloseCurrentFile",
				ExactSpelling = true,
				CallingConvention = CallingConvention.Cdecl)]
			internal static extern int UnzCloseCurrentFile(IntPtr handle);

            /// <summary>
			/// This closes the handle to the zip archive.
			/// Equivalent to fclose. 
			/// </summary>
			/// <param name="handle">A handle to an inflated archive file.</param>
			/// <returns><c>0</c> upon successful operation.</returns>
			[DllImport("zlib128-tia.dll",
				EntryPoint = "unzClose",
				ExactSpelling = true,
				CallingConvention = CallingConvention.Cdecl)]
			internal static extern int UnzClose(IntPtr handle);

            /// <summary>
			/// Sets the current file position to the first file in the zip archive. 
            /// Use in concert with unzGoToNextFile to enumerate all the files in a zip archive.
			/// </summary>
			/// <param name="handle">A handle to an inflated archive file.</param>
			/// <returns><c>0</c> upon successful operation.</returns>
			[DllImport("zlib128-tia.dll",
				EntryPoint = "unzGoToFirstFile",
				ExactSpelling = true,
				CallingConvention = CallingConvention.Cdecl)]
			internal static extern int UnzGoToFirstFile(IntPtr handle);

            /// <summary>
			/// Sets the current file to the next file entry in the zip archive.
			/// </summary>
			/// <param name="handle">A handle to an inflated archive file.</param>
			/// <returns><c>0</c> upon successful operation.</returns>
			[DllImport("zlib128-tia.dll",
				EntryPoint = "unzGoToNextFile",
				ExactSpelling = true,
				CallingConvention = CallingConvention.Cdecl)]
			internal static extern int UnzGoToNextFile(IntPtr handle);

            /// <summary>
			/// Gets information about a file in a unzip archive
			/// </summary>
			/// <param name="handle">A handle to an unzip archive.</param>
			/// <param name="fileInfo">Pointer to an <see cref="ZlibDllWrapper.UnzipFileInfo" /> struct which is filled with the retrieved information.</param>
			/// <param name="fileNameArray">Pointer to a byte array which will be filled in with the filename.</param>
			/// <param name="fileNameBufferSize">Size of the supplied fileName array.</param>
			/// <param name="extraField">Pointer to a byte array which will be filled in with any extra field
			/// stored along with the filename.</param>
			/// <param name="extraFieldBufferSize">Size of the supplied extra field array.</param>
			/// <param name="comment">Pointer to a byte array which will be filled in with any comment
			/// stored along with the filename.</param>
			/// <param name="commentBufferSize">Size of the supplied comment array.</param>
			/// <returns>Status (should be zlib1.UnzStatus.Ok (0) on success)</returns>
			[DllImport("zlib128-tia.dll",
				EntryPoint = "unzGetCurrentFileInfo64",
				ExactSpelling = true,
				CallingConvention = CallingConvention.Cdecl)]
			internal static extern int UnzGetCurrentFileInfo (IntPtr handle,
			                                                  out ZlibDllWrapper.UnzipFileInfo fileInfo,
			                                                  byte[] fileNameArray,
			                                                  uint fileNameBufferSize,
			                                                  IntPtr extraField,
			                                                  uint extraFieldBufferSize,
			                                                  IntPtr comment,
			                                                  uint commentBufferSize);
			}
		}
}
