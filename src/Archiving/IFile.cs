using System;
using System.IO;

namespace Siemens.Automation.Archiving
{
    /// <summary>
    /// A file which is stored in an archive.
    /// </summary>
    public interface IFile : IDirectoryElement
    {
        /// <summary>
        /// Gets the size in bytes of the file.
        /// </summary>
        Int64 Size { get; }

        /// <summary>
        /// Gets the timestamp when the file was completely written to the archive.
        /// </summary>
        DateTime Timestamp { get; }

        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        /// <returns>An object which can be used to read the files content.</returns>
        Stream OpenRead();
    }
}
