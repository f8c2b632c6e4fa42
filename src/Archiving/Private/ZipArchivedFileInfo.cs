/*
 * Immutable record of one zip entry's name, uncompressed size, timestamp and native position, from
 * which a ZipReadableFile can be rebuilt without scanning the archive again.
 */
using System;

namespace Siemens.Automation.Archiving.Private
{
    internal sealed class ZipArchivedFileInfo
    {
        public ZipArchivedFileInfo(String name, Int64 size, DateTime timestamp, Int64 position, Int64 index)
        {
            Name = name;
            Size = size;
            Position = position;
            Index = index;
            Timestamp = timestamp;
        }
        
        public String Name { get; private set; }
        public Int64 Size { get; private set; }
        public DateTime Timestamp { get; private set; }
        /// <summary>
        /// Position and Index carry the two fields of ZipReadableFile.UnzipFilePos.
        /// </summary>
        public Int64 Position { get; private set; }
        public Int64 Index { get; private set; }
    }
}
