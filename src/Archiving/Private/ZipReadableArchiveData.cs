/*
 * Read-side StreamHelper. It requires readable streams, checks that an archive file exists before
 * opening it read-only, and opens the native unzip handle over the StreamFunctions callbacks.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Archiving.Private
{
    internal class ZipReadableArchiveData : StreamHelper
    {
        #region Code related to native calls

        private static class NativeMethods
        {
            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl, EntryPoint = "unzOpen2_64", ThrowOnUnmappableChar = true, BestFitMapping = false)]
            internal static extern IntPtr UnzOpen([In] [MarshalAs(UnmanagedType.LPStr)] String fileName, ref ZlibFileFunc fileFunctions);
        }

        #endregion

        public override void CheckStreamAccess(Stream stream)
        {
            if (!stream.CanRead)
            {
                throw new IOException("The stream does not support reading.");
            }
        }

        public override IntPtr OpenStream(ArchiveInfo archiveInfo, String filename, out StreamFunctions streamFunctions)
        {
            streamFunctions = GetStream(archiveInfo);
            // Instance returns the struct by value, so the native call gets a reference to this
            // local copy, and the same filename reaches the StreamOpen callback, which pins it.
            var copy = streamFunctions.Instance;
            return NativeMethods.UnzOpen(filename, ref copy);
        }

        public override Stream CreateStream(String fullPath)
        {
            // A missing file raises FileNotFoundException here, before File.OpenRead is called.
            if (!File.Exists(fullPath))
            {
                throw new FileNotFoundException("Could not find the file specified.");
            }

            return File.OpenRead(fullPath);
        }

        public override String ActionName => "open";
    }
}
