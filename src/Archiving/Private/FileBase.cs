/*
 * Holds the state every archive file shares: its archive, name and timestamp. Size, opening a read
 * stream, disposal and the internal path are left to derived classes.
 */
using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// The base class for file implementations.
	/// </summary>
	internal abstract class FileBase : IFile, IPathProviderInternal
	{
		private readonly ArchiveBase m_Archive;
		private readonly string m_Name;
		private readonly DateTime m_Timestamp;


		public abstract void Dispose();
		
		public abstract long Size { get; }

		public abstract Stream OpenRead();

		public abstract string GetInternalPath();


		protected FileBase(ArchiveBase archive, string name, DateTime timeStamp)
		{
			m_Archive = archive;
			m_Name = name;
			m_Timestamp = timeStamp;
		}


		public string Name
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
				// The diagnostics path is the archive's diagnostics path followed by the path the
				// derived class reports inside the archive.
				return ((IDirectoryElement)m_Archive).DiagnosticsPath + GetInternalPath();
			}
		}


		public DateTime Timestamp
		{
			get
			{
				return m_Timestamp;
			}
		}

		protected ArchiveBase Archive
		{
			get
			{
				return m_Archive;
			}
		}
	}
}
