/*
 * Wraps the native call that starts a new entry in a zip being written. The entry name is passed
 * as a NUL-terminated UTF-8 buffer in unmanaged memory, with fixed deflate and ZIP64 settings.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Siemens.Automation.Archiving.Private
{
    internal sealed class ZipWriteableFile
    {
        #region Code related to native calls

        private static class NativeMethods
        {
            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl, EntryPoint = "zipOpenNewFileInZip4_64", ThrowOnUnmappableChar = true, BestFitMapping = false)]
            internal static extern int ZipOpenNewFileInZipInternal(IntPtr handle, IntPtr entryName, ref ZlibDllWrapper.ZipFileEntryInfo entryInfoPtr, Byte[] extraField, UInt32 extraFieldLength, Byte[] extraFieldGlobal, UInt32 extraFieldGlobalLength, Byte[] comment, Int32 method, Int32 level, Int32 raw, Int32 windowBits, Int32 memLevel, Int32 strategy, [In] [MarshalAs(UnmanagedType.LPStr)] String password, UInt32 crc, UInt32 versionMadeBy, UInt32 flagBase, Int32 zip64);
        }

        #endregion

        /// <summary>
        /// The name is marshalled by hand as UTF-8 bytes, unlike the password, whose LPStr
        /// marshalling converts it with the system ANSI code page.
        /// </summary>
        private static Int32 ZipOpenNewFileInZip(IntPtr handle, String entryName, ref ZlibDllWrapper.ZipFileEntryInfo entryInfoPtr, Int32 method, Int32 level, String password)
        {
            var entryNameBytes = Encoding.UTF8.GetBytes(entryName);
            //Since GetBytes does not encode a '\0'-terminator we have to add that ourself...
            int byteLength = entryNameBytes.Length + 1;
            // Example: "a.txt" encodes to 5 bytes, so byteLength is 6 and the resized array holds
            // a zero at index 5.
            Array.Resize(ref entryNameBytes, byteLength);
            entryNameBytes[byteLength - 1] = 0;
            IntPtr entryNamePtr = Marshal.AllocHGlobal(byteLength);
            try
            {
                Marshal.Copy(entryNameBytes, 0, entryNamePtr, byteLength);

                // A negative windowBits selects raw deflate data with no zlib header, the form zip
                // entries store, and the native status code is returned unchanged for the caller
                // to check.
                return NativeMethods.ZipOpenNewFileInZipInternal(
                    handle,
                    entryNamePtr,
                    ref entryInfoPtr,
                    extraField: null,
                    extraFieldLength: 0,
                    extraFieldGlobal: null,
                    extraFieldGlobalLength: 0,
                    comment: null,
                    method: method,
                    level: level,
                    raw: 0,
                    windowBits: -15,
                    memLevel: 8,
                    strategy: 0,
                    password: password,
                    crc: 0,
                    versionMadeBy: 36,
                    flagBase: 2048,
                    zip64: 1);
            }
            finally
            {
                // Freed in finally, so the buffer is released on success and on exception alike.
                Marshal.FreeHGlobal(entryNamePtr);
            }
        }
    }
}
