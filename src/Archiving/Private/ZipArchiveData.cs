using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// The data passed to ZipArchiveBase. Instance is constructed in constructor of derived classes.
	/// </summary>
	internal class ZipArchiveData
	{
		private readonly IntPtr m_ArchiveHandle;	// The pointer to the archive
		private readonly System.Security.SecureString m_Password;
		private readonly StreamFunctions m_StreamFunctions;
		private readonly string m_Fullname;


		public IntPtr ArchiveHandle
		{
			get
			{
				return m_ArchiveHandle;
			}
		}

		public System.Security.SecureString Password
		{
			get
			{
				return m_Password;
			}
		}

		public StreamFunctions StreamFunctions
		{
			get 
			{
				return m_StreamFunctions;
			}
		}

		/// <summary>
		/// Full name used in string representation.
		/// </summary>
		public string Fullname
		{
			get 
			{
				return m_Fullname;
			}
		}


		internal ZipArchiveData(ArchiveInfo archiveInfo, StreamHelper streamHelper)
		{
			// Always empty, so the archive's diagnostics path is empty.
			m_Fullname = "";
			m_Password = archiveInfo.Password;

			m_ArchiveHandle = streamHelper.OpenStream(archiveInfo, "", out m_StreamFunctions);

			// A zero handle means the open failed. The message names the action, and the data
			// source or "unknown stream" when no name was given.
			if (m_ArchiveHandle == IntPtr.Zero)
			{
				throw new IOException(string.Format("Unable to {0} the zip archive (data source: {1}).",
					streamHelper.ActionName, archiveInfo.DataSourceName ?? "unknown stream"));
			}
		}
	}
}
