/*
 * Stands in for a file that has only a name and a location, with no size, timestamp or contents.
 * Both of its paths are formed by plain concatenation of the directory prefix and the name. Size,
 * Timestamp and OpenRead throw NotSupportedException, and Dispose has nothing to release.
 */
using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// File to be implemented yet.
	/// </summary>
	/// <remarks>
	/// Does not contain information on size and timestamp, as well as data.
	/// </remarks>
	internal class NotFunctionalFile : IFile, IPathProviderInternal
	{
		private readonly string m_Name;
		private readonly string m_DirectoryPath;
		private readonly string m_DirectoryDiagnosticsPath;


		/// <summary>
		/// Constructor
		/// </summary>
		public NotFunctionalFile(string name, string directoryPath, string directoryDiagnosticsPath)
		{
			m_Name = name;
			m_DirectoryPath = directoryPath;
			m_DirectoryDiagnosticsPath = directoryDiagnosticsPath;
		}


		string IDirectoryElement.Name
		{
			get 
			{
				return m_Name;
			}
		}

		string IDirectoryElement.DiagnosticsPath
		{
			get 
			{
				return m_DirectoryDiagnosticsPath + m_Name;
			}
		}

		long IFile.Size
		{
			get 
			{
				throw new NotSupportedException("Complete the archiving and reopen the archive for reading to enable retrieval of file size.");				
			}
		}

		DateTime IFile.Timestamp
		{
			get 
			{
				throw new NotSupportedException("Complete the archiving and reopen the archive for reading to enable retrieval of Timestamps.");				
			}
		}


		Stream IFile.OpenRead()
		{
			throw new NotSupportedException("Complete the archiving and reopen the archive for reading to enable file contents reading.");
		}

		public string GetInternalPath()
		{
			// No separator is added, so directoryPath has to end with one, as
			// DirectoryBase.GetInternalPath returns.
			return m_DirectoryPath + m_Name;
		}


		void IDisposable.Dispose()
		{
		}
	}
}
