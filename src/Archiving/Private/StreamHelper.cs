/*
 * Turns an ArchiveInfo into the StreamFunctions callback set that the native zip code reads and
 * writes through, while subclasses supply the stream access check, stream creation and the native
 * open call. Stream-based infos wrap the caller's stream as it is. File-based infos open a new
 * stream that is disposed when the callbacks are freed.
 */
using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
    internal abstract class StreamHelper
    {
        /// <summary>
        /// A null archiveInfo fails both casts and reaches the final else, where GetType throws a
        /// NullReferenceException rather than an ArgumentException.
        /// </summary>
        internal StreamFunctions GetStream(ArchiveInfo archiveInfo)
        {
            StreamFunctions streamFunctions;
            var archiveInfoStream = archiveInfo as StreamBasedArchiveInfo;
            if (archiveInfoStream != null)
            {
                var stream = archiveInfoStream.Stream;
                CheckStreamAccess(stream);

                streamFunctions = new StreamFunctions(stream);
            }
            else
            {
                var archiveInfoFile = archiveInfo as FileBasedArchiveInfo;

                if (archiveInfoFile != null)
                {
                    var filePath = archiveInfoFile.Path;
                    if (filePath == null)
                    {
                        throw new ArgumentException($"{nameof(ArchiveInfo)}'s property {nameof(FileBasedArchiveInfo.Path)} is null", nameof(archiveInfo));
                    }

                    if (filePath.Length == 0)
                    {
                        throw new ArgumentException("The path should not be empty.", nameof(archiveInfo));
                    }

                    var absolutePath = Path.GetFullPath(filePath);
                    // GetFullPath runs first, so the device-prefix check sees the expanded path
                    // that will actually be opened.
                    if (absolutePath.StartsWith(@"\\.\", StringComparison.Ordinal))
                    {
                        throw new ArgumentException("Cannot open Win32 devices such as disk partitions and tape devices. Avoid use of \"\\\\.\\\"");
                    }

                    // The closing variant disposes the stream created here when Free is called,
                    // while stream-based archives get the plain variant so the caller's stream
                    // stays open.
                    streamFunctions = new StreamFunctionsClosingStream(CreateStream(absolutePath));
                }
                else
                {
                    throw new ArgumentException($"Unexpected type of archive info: {archiveInfo.GetType().FullName}", nameof(archiveInfo));
                }
            }

            return streamFunctions;
        }

        public abstract void CheckStreamAccess(Stream stream);
        public abstract IntPtr OpenStream(ArchiveInfo archiveInfo, String filename, out StreamFunctions streamFunctions);
        public abstract Stream CreateStream(String fullPath);
        public abstract String ActionName { get; }
    }
}
