/*
 * Holds the native library name, the separators used to split entry names, and the structs
 * exchanged with the native zip functions. The field order of those structs mirrors the native
 * layouts, because they are marshalled by value or by reference.
 */
using System;

namespace Siemens.Automation.Archiving.Private
{
    internal static class ZlibDllWrapper
    {
        internal const string AssemblyName = "zlib128-tia.dll";
        /// <summary>
        /// Backslash and slash are both accepted, so names written with either separator split into
        /// the same segments.
        /// </summary>
        internal static char[] PathSeparators = new char[] {'\\','/'};

        #region Datastructure

        internal struct ZipDateTimeInfo
        {
            public UInt32 Seconds;
            public UInt32 Minutes;
            public UInt32 Hours;
            public UInt32 Day;
            public UInt32 Month;
            public UInt32 Year;

            /// <summary>
            /// Example: a DateTime in March at 14:05:09 becomes Hours 14, Minutes 5, Seconds 9 and
            /// Month 2.
            /// </summary>
            public static implicit operator ZipDateTimeInfo(DateTime date)
            {
                return new ZipDateTimeInfo() {
                    Seconds = (uint)date.Second,
                    Minutes = (uint)date.Minute,
                    Hours = (uint)date.Hour,
                    Day = (uint)date.Day,
                    Month = (uint)(date.Month - 1), //Zlib expects months to be in the range 0-11
                    Year = (uint)date.Year };
            }
        }

        internal struct UnzipFileInfo
        {
            public UInt32 Version;
            public UInt32 VersionNeeded;
            public UInt32 Flag;
            public UInt32 CompressionMethod;
            /// <summary>
            /// Scan turns this DOS-format timestamp, not TmzDate, into the entry's DateTime.
            /// </summary>
            public UInt32 DosDate;
            public UInt32 Crc;
            public UInt64 CompressedSize;
            public UInt64 UncompressedSize;
            /// <summary>
            /// Full stored name length in bytes, which can exceed the name buffer Scan passes to
            /// the native call.
            /// </summary>
            public UInt32 SizeFilename;
            public UInt32 SizeFileExtra;
            public UInt32 SizeFileComment;
            public UInt32 DiskNumStart;
            public UInt32 InternalFileAttribute;
            public UInt32 ExternalFileAttribute;
            public ZipDateTimeInfo TmzDate;
        }

        internal struct ZipFileEntryInfo
        {
            public ZipDateTimeInfo TmzDate;
            public UInt32 DosDate;
            public UInt32 InternalFileAttribute;
            public UInt32 ExternalFileAttribute;
        }

        #endregion
    }
}
