using System.Security;

namespace Siemens.Automation.Archiving
{
	/// <summary>
	/// Base class for archive descriptions. An archive can be either opened for reading, or created.
	/// </summary>
	/// <seealso cref="FileBasedArchiveInfo"/>
	/// <seealso cref="StreamBasedArchiveInfo"/>
	public abstract class ArchiveInfo
	{
		private readonly ArchiveFormat m_ArchiveFormat;
		private readonly string m_DataSourceName;
		private CompressionOption m_CompressionOption;
		/// <summary>
		/// Holds the caller's SecureString by reference. Disposing it before the archive is opened
		/// loses the password.
		/// </summary>
		private SecureString m_Password;


		/// <summary>
		/// dataSourceName may be null. It is used only to name the source in error messages.
		/// </summary>
		protected ArchiveInfo(ArchiveFormat archiveFormat, string dataSourceName)
		{
			m_ArchiveFormat = archiveFormat;
			m_DataSourceName = dataSourceName;
		}


		/// <summary>
		/// Gets the format of the archive.
		/// </summary>
		public ArchiveFormat ArchiveFormat
		{
			get
			{
				return m_ArchiveFormat;
			}
		}

		/// <summary>
		/// Gets or sets the compression option of the archive.
		/// </summary>
		/// <remarks>The option may be ignored.</remarks>
		public CompressionOption CompressionOption
		{
			get
			{
				return m_CompressionOption;
			}

			set
			{
				m_CompressionOption = value;
			}
		}

		/// <summary>
		/// Gets or sets the password for an encrypted archive.
		/// </summary>
		/// <remarks>
		/// If the archive to be opened for reading is not encrypted, the provided password is ignored.
		/// </remarks>
		public SecureString Password
		{
			get
			{
				return m_Password;
			}

			set
			{
				m_Password = value;
			}
		}

		internal string DataSourceName
		{
			get
			{
				return m_DataSourceName;
			}
		}
	}
}
