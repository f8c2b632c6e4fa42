using System;
using System.Collections.Generic;

namespace Siemens.Automation.Archiving
{
    /// <summary>
    /// A directory which contains other directories and files.
    /// </summary>
    public interface IDirectory : IDirectoryElement
    {
        /// <summary>
        /// Gets all files which are located directly in the root directory of this archive (including all parent directories).
        /// </summary>
        /// <returns>A list of files. List may be empty, but never null.</returns>
        IEnumerable<IFile> GetFiles();

        /// <summary>
        /// Gets all files in all directories of this archive which match a search pattern.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <returns>An enumerable of files which match the search pattern. Never null, but can be empty.</returns>
        /// <exception cref="ArgumentNullException">Throw when <paramref name="pattern"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="pattern"/> contains one or more '\' characters.</exception>
        /// <exception cref="ArgumentException">Thrown if <paramref name="pattern"/> is empty.</exception>
        IEnumerable<IFile> GetFiles(String pattern);

        /// <summary>
        /// Determines whether a file with a specified name exists.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <returns>True if the file exists in the directory; otherwise, false.</returns>
        /// <exception cref="ArgumentNullException">The parameter <paramref name="fileName"/> may not be null.</exception>
        /// <exception cref="ArgumentException">The parameter <paramref name="fileName"/> may not be empty.</exception>
        Boolean FileExists(String fileName);

        /// <summary>
        /// Gets a file with a specified name.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <returns>The file with the specified name. Null, if a file with that name does not exist.</returns>
        /// <exception cref="ArgumentNullException">The parameter <paramref name="fileName"/> may not be null.</exception>
        /// <exception cref="ArgumentException">The parameter <paramref name="fileName"/> may not be empty.</exception>
        IFile GetFile(String fileName);

        /// <summary>
        /// Gets all directories which are located directly in the root directory of this archive.
        /// </summary>
        /// <returns>A list of directories. List may be empty, but never null.</returns>
        IEnumerable<IDirectory> GetDirectories();

        /// <summary>
        /// Gets all directories in this archive which match a search pattern.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <returns>An enumerable of files which match the search pattern. Never null, but can be empty.</returns>
        /// <exception cref="ArgumentNullException">Throw when <paramref name="pattern"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="pattern"/> contains one or more path seperator characters.</exception>
        /// <exception cref="ArgumentException">Thrown if <paramref name="pattern"/> is empty.</exception>
        IEnumerable<IDirectory> GetDirectories(String pattern);

        /// <summary>
        /// Determines whether a directory with a specified name exists.
        /// </summary>
        /// <param name="directoryName">The name of the directory.</param>
        /// <returns>True if a directory with the specified name exists in the root directory of the archive; otherwise, false.</returns>
        /// <exception cref="ArgumentNullException">The parameter <paramref name="directoryName"/> may not be null.</exception>
        /// <exception cref="ArgumentException">The parameter <paramref name="directoryName"/> may not be empty.</exception>
        Boolean DirectoryExists(String directoryName);

        /// <summary>
        /// Gets a directory with a specified name.
        /// </summary>
        /// <param name="directoryName">The name of the directory.</param>
        /// <returns>The directory with the specified name. Null, if a directory with that name does not exist.</returns>
        /// <exception cref="ArgumentNullException">The parameter <paramref name="directoryName"/> may not be null.</exception>
        /// <exception cref="ArgumentException">The parameter <paramref name="directoryName"/> may not be empty.</exception>
        IDirectory GetDirectory(String directoryName);
    }
}
