using System;

namespace Siemens.Automation.Archiving
{
    /// <summary>
    /// A directory element is either a file or a directory in an archive.
    /// </summary>
    public interface IDirectoryElement : IDisposable
    {
        /// <summary>
        /// Gets the name of the file or directory.
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Gets the (file) path which identifies the file or directory inside of the archive.
        /// </summary>
        /// <remarks>
        /// The path consists of no leading and no trailing slash (or backslash).
        /// If a subsystem wants to produce messages that contain references to the file, it should append this path to the subsystem's logfolder path.
        /// This enables an easy redirection to the files inside of archives.
        /// </remarks>
        /// <example>
        /// Directory element's name: "results".
        /// DiagnosticsPath as the virtual path + filename would be: "D:\Archive.zip\diagnostics\results".
        /// </example>
        String DiagnosticsPath { get; }
    }
}
