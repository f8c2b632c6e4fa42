using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Permissions;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// Implements a data helper to be used by a <see cref="ZipArchiveData" /> instance.
	/// </summary>
	internal class ZipReadableArchiveData : StreamHelper
	    {
		#region Nativ method declarations
		/// <summary>
		/// The archive is opened through callback file functions instead of a plain path, so zlib
		/// reads through the supplied stream.
		/// </summary>
		private static class NativeMethods
		    {
			/// <summary>
			/// Opens an existing unzip archive from <paramref name="fileName" />.
			/// </summary>
			/// <param name="fileName">The path and filename of the archive file.</param>
            /// <param name="fileFunctions">Struct of callbacks for file access.</param>
            /// <returns></returns>
			[DllImport("zlib128-tia.dll",
				EntryPoint = "unzOpen2_64",
				ExactSpelling = true,
				CallingConvention = CallingConvention.Cdecl,
				BestFitMapping = false,
				ThrowOnUnmappableChar = true)]
			internal static extern IntPtr UnzOpen ([In, MarshalAs (UnmanagedType.LPStr)] string fileName, ref ZlibFileFunc fileFunctions);
			}
		#endregion

		#region implements un abstract members

		/// <summary>
		/// Extraction needs only read access; write access is not checked.
		/// </summary>
		public override void CheckStreamAccess (Stream stream)
			{
			if (!stream.CanRead)
				{
				throw new IOException ("The stream does not support reading.");
				}
			}

		/// <summary>
		/// The StreamFunctions instance goes back to the caller, who has to keep it alive as long
		/// as the handle, because zlib calls back into it.
		/// </summary>
		public override IntPtr OpenStream (ArchiveInfo archiveInfo, string filename, out StreamFunctions streamFunctions)
			{
			streamFunctions = GetStream (archiveInfo);

			// The struct is copied and passed by ref; zlib keeps its own copy of the callback
			// table.
			ZlibFileFunc functions = streamFunctions.Instance;

			// LPStr marshalling with ThrowOnUnmappableChar makes a name that cannot be mapped to
			// the ANSI code page throw instead of being changed silently.
			// A zero handle means the open failed; it is returned unchecked.
			return NativeMethods.UnzOpen (filename, ref functions);
			}

		public override Stream CreateStream (string fullPath)
			{
			// Checking first gives a FileNotFoundException with a fixed message; the file can
			// still vanish before OpenRead.
			if (!File.Exists (fullPath))
				throw new FileNotFoundException ("Could not find the file specified.");

			return File.OpenRead (fullPath);
			}

		public override string ActionName
			{
			get {return "open";}
			}
		#endregion
	    }
	}
