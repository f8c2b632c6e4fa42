using System;

namespace Siemens.Automation.Archiving
{
	/// <summary>
	/// Description of the file based archive.
	/// </summary>
	public class FileBasedArchiveInfo : ArchiveInfo
	{
		private readonly string m_Path;


		/// <summary>
		/// Initializes a new instance of the <see cref="FileBasedArchiveInfo"/> class.
		/// </summary>
		/// <param name="path">The path of the archive.</param>
		/// <param name="archiveFormat">The format of the archive.</param>
		public FileBasedArchiveInfo(string path, ArchiveFormat archiveFormat)
			: base(archiveFormat, path)
		{
			// The base constructor has already stored path as the data source name, so a bad path
			// is rejected only here.
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			if (path.Length == 0)
			{
				throw new ArgumentException("The path should not be empty.", "path");
			}

			// Stored as given. The path is neither normalized nor made absolute.
			m_Path = path;
		}


		/// <summary>
		/// Gets the path of the archive.
		/// </summary>
		/// <remarks>
		/// The path may be relative or absolute.
		/// </remarks>
		public string Path
		{
			get
			{
				return m_Path;
			}
		}
	}
}
