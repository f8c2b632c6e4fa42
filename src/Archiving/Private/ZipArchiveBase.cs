using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// At most one file inside the archive is open at a time. Opening another closes the previous
	/// one and invalidates its stream.
	/// </summary>
	internal abstract class ZipArchiveBase : ArchiveBase
	{
		private readonly System.Security.SecureString m_Password;
		private readonly StreamFunctions m_StreamFunctions;
		private ZipFileBase m_CurrentFile;	// differs from null, if a file is currently opened.


		protected abstract int CloseFileInZip();

		protected abstract int CloseZip();


		protected ZipArchiveBase(ZipArchiveData archiveData)
			: base(archiveData.ArchiveHandle, archiveData.Fullname)
		{
			m_Password = archiveData.Password;
			m_StreamFunctions = archiveData.StreamFunctions;
		}


		/// <summary>
		/// Gets the password, if archive encryption is enabled.
		/// </summary>
		/// <returns>The password, if the encryption is enabled; otherwise, null.</returns>
		public string GetPasswordString()
		{
			// A null or empty password means the archive is treated as unencrypted.
			if (m_Password == null || m_Password.Length <= 0)
			{
				return null;
			}

			// The unmanaged BSTR is zeroed and freed in finally. The returned managed string is a
			// separate copy that is not cleared.
			IntPtr bstr = Marshal.SecureStringToBSTR(m_Password);
			try
			{
				return Marshal.PtrToStringBSTR(bstr);
			}
			finally
			{
				Marshal.ZeroFreeBSTR(bstr);
			}
		}

		/// <summary>
		/// Sets the current file to stream to.
		/// </summary>
		/// <param name="file">The file to stream to.</param>
		protected internal void SetCurrentFile(ZipFileBase file)
		{
			CloseCurrentFile();
			m_CurrentFile = file;
		}

		/// <summary>
		/// Closes a currently open for reading file.
		/// </summary>
		protected internal void CloseCurrentFile()
		{
			ThrowIfDisposed();

			if (m_CurrentFile == null)
			{
				return;
			}

			int result = CloseFileInZip();
			// The stream is invalidated before the result is checked, so it becomes unusable even
			// when the close fails.
			m_CurrentFile.InvalidateStream();

			// Negative results other than -102 and -105 are failures. Those two are tolerated.
			if (result < 0 && result != -102 && result != -105)
			{
				throw new IOException(string.Format("Unable to close the file in the zip archive. Return value: {0}", result));
			}

			// Cleared only on success. After a throw the same file remains current.
			m_CurrentFile = null;
		}

		sealed protected override void CoreDispose()
		{
			// This runs before m_Disposed is set, so the ThrowIfDisposed check inside
			// CloseCurrentFile passes.
			CloseCurrentFile();
		}

		sealed protected override void CloseArchive()
		{
			if (ArchiveHandle != IntPtr.Zero)
			{
				int result = CloseZip();
				if (result < 0)
				{
					throw new IOException("Unable to close the file in the zip archive.");
				}
			}

			if (m_StreamFunctions != null)
			{
				m_StreamFunctions.Free();
			}
		}
	}
}
