using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;

namespace Siemens.Automation.Archiving.Private
{
    /// <summary>
    /// Implementation for <see cref="IFile" /> in a zip archive for reading.
    /// </summary>
    internal sealed class ZipReadableFile : ZipFileBase
    {
        private readonly IPathProviderInternal m_ParentDirectory;
        private readonly long m_Size;
        /// <summary>
        /// Not readonly, because it is passed by ref to the native calls and filled in by them.
        /// </summary>
        private UnzipFilePos m_Pos;

        #region data structure
        /// <summary>
        /// The layout must match the native file position struct, two 64-bit fields in this order.
        /// </summary>
        internal struct UnzipFilePos
        {
            /// <summary>Position der Datei im Zip-Archiv nach Datei-Header</summary>
            public ulong PosInZipDirectory;
            /// <summary>Anzahl der Datei im Archiv</summary>
            public ulong NumOfFile;
        }
        #endregion


        #region Construction
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        private ZipReadableFile(string name, long size, DateTime lastModifiedDate, ZipExtractor archive, IPathProviderInternal parentDirectory)
            : base(archive, name, lastModifiedDate)
            {
            m_ParentDirectory = parentDirectory;
            // Starts at zero, then filled by UnzGetFilePos or by the stored file info.
            m_Pos = new UnzipFilePos();
            m_Size = size;
            // Closing any open entry keeps the native cursor on the entry being described.
            archive.CloseCurrentFile();
            }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        internal ZipReadableFile(ZipExtractor archive, ZipReadableDirectory parentDirectory, string name, long size, DateTime lastModifiedDate)
            : this (name, size, lastModifiedDate, archive, parentDirectory)
            { 
            // Records the cursor position during Scan, so this file has to be built while the
            // cursor is still on its entry.
            if (NativeMethods.UnzGetFilePos (Archive.ArchiveHandle, ref m_Pos) < 0)
                throw new InvalidOperationException ("Could not read the file's start position.");
            }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        internal ZipReadableFile(ZipExtractor archive, IPathProviderInternal parentDirectory, ZipArchivedFileInfo fileInfo)
            : this(fileInfo.Name, fileInfo.Size, fileInfo.Timestamp, archive, parentDirectory)
            {
            m_Pos.PosInZipDirectory = (ulong) fileInfo.Position;
            m_Pos.NumOfFile = (ulong) fileInfo.Index;
            }

        #endregion

        #region public Methods
        /// <summary>
        /// Information for file to be stored separately..
        /// </summary>
        public ZipArchivedFileInfo FileInfo {
            get {
                // Round-trips through the ZipArchivedFileInfo constructor, so the entry can be
                // reopened later without a new scan.
                return new ZipArchivedFileInfo (Name, m_Size, Timestamp, (long) m_Pos.PosInZipDirectory, (long) m_Pos.NumOfFile);
                }
            }

        /// <summary>
        /// Closes the currently opened file of the archive.
        /// </summary>
        public override void Dispose ()
            {
            // Closes whatever entry is current on the shared handle, which need not be this file.
            Archive.CloseCurrentFile();
            }

        /// <summary>
        /// The uncompressed size of the file.
        /// </summary>
        public override long Size {
            get {
                return m_Size;
                }
            }

        /// <summary>
        /// Opens a stream for reading the content of the file.
        /// </summary>
        public override Stream OpenRead ()
            {
            IntPtr archiveHandle = Archive.ArchiveHandle;
            // One entry can be open per handle, so the previous one is closed before the cursor
            // moves.
            Archive.CloseCurrentFile();

            // The cursor is moved by the saved position, not by name, so duplicate names still
            // reach the right entry.
            if (NativeMethods.UnzGoToFilePos (archiveHandle, ref m_Pos) < 0)
                throw new InvalidOperationException ("Could not locate the file in the archive.");

            // The current file is recorded before the error check, so a failed open is still
            // closed later.
            int err = NativeMethods.UnzOpenCurrentFile (archiveHandle, Archive.GetPasswordString());
            Archive.SetCurrentFile (this);

            if (err < 0)
                throw new IOException ("Unable to open a zip file's stream.");

            // Each stream reads through the shared archive handle, so opening another file ends
            // reads on this one.
            return CreateStream (handle => new ZipReadableStream (handle));
            }

        /// <summary>
        /// Gets the path of the file inside the archive.
        /// </summary>
        public override string GetInternalPath ()
            {
            // The parent path has to end with a separator, because Name is added to it directly.
            return m_ParentDirectory.GetInternalPath() + Name;
            }
#endregion

		#region private nativ methods
		/// <summary>
		/// Native calls used only to store and restore this file's position on the archive handle.
		/// </summary>
		private static class NativeMethods
		    {
			/// <summary>
			/// Opens the current unzip file.
		    /// 
			/// The current unzip file is the last file opened with <see cref="ZlibDllWrapper.UnzLocateFile " />
			/// or <see cref="ZlibDllWrapper.UnzOpenCurrentFile" />.  
			/// </summary>
			/// <param name="handle">A zip archive handle from <see cref="ZlibDllWrapper.UnzOpen" />.</param>
			/// <param name="password">The password used to decrypt the file.</param>
			/// <returns><c>0</c> upon successful operation.</returns>
			[DllImport("zlib128-tia.dll",
				EntryPoint = "unzOpenCurrentFilePassword",
				ExactSpelling = true,
				CallingConvention = CallingConvention.Cdecl,
				BestFitMapping = false,
				ThrowOnUnmappableChar = true)]
			internal static extern int UnzOpenCurrentFile(IntPtr handle, [In, MarshalAs(UnmanagedType.LPStr)] string password);

		
			/// <summary>
			/// The current unzip file is the last file opened with <see cref="ZlibDllWrapper.UnzLocateFile " />
			/// or <see cref="ZlibDllWrapper.UnzOpenCurrentFile" />.  
			/// </summary>
			/// <param name="handle">A zip archive handle from <see cref="ZlibDllWrapper.UnzOpen" />.</param>
			/// <param name="filePos">Position im Datei-File im Zip-Archiv.</param>
			/// <returns><c>0</c> upon successful operation.</returns>
			[DllImport("zlib128-tia.dll",
				EntryPoint = "unzGoToFilePos64",
				ExactSpelling = true,
				CallingConvention = CallingConvention.Cdecl)]
			internal static extern int UnzGoToFilePos (IntPtr handle, ref UnzipFilePos filePos);

			
			/// <summary>
			/// The current unzip file is the last file opened with <see cref="ZlibDllWrapper.UnzLocateFile " />
			/// or <see cref="ZlibDllWrapper.UnzOpenCurrentFile" />.  
			/// </summary>
			/// <param name="handle">A zip archive handle from <see cref="ZlibDllWrapper.UnzOpen" />.</param>
			/// <param name="filePos">Position im Datei-File im Zip-Archiv.</param>
			/// <returns><c>0</c> upon successful operation.</returns>
			[DllImport("zlib128-tia.dll",
				EntryPoint = "unzGetFilePos64",
				ExactSpelling = true,
				CallingConvention = CallingConvention.Cdecl)]
			internal static extern int UnzGetFilePos (IntPtr handle, ref UnzipFilePos filePos);
			}
		#endregion
    }
}
