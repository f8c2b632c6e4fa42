/*
 * Gives an opened archive a lazily built directory tree and a fixed disposal order. A derived
 * class supplies Scan to build the root directory, CloseArchive to release the archive handle, and
 * CoreDispose for its other managed cleanup. The archive acts as its own root: every IDirectory
 * member first calls ScanOnce, then forwards to the scanned root directory. It reports an empty
 * name and an empty internal path, so paths of contained elements start directly at their first
 * directory name.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// The base class for all archives.
	/// </summary>
	internal abstract class ArchiveBase : IDirectory, IPathProviderInternal
	{
		private readonly IntPtr m_ArchiveHandle;
		private readonly string m_DiagnosticsPath;
		/// <summary>
		/// Stays null until the first ScanOnce; after that it is the tree that all IDirectory
		/// members forward to and that Dispose(true) disposes.
		/// </summary>
		private IDirectory m_RootDirectory;
		private bool m_Disposed;


		protected abstract IDirectory Scan();

		protected abstract void CloseArchive();

		protected abstract void CoreDispose();


		protected ArchiveBase(IntPtr archiveHandle, string diagnosticsPath)
		{
			m_ArchiveHandle = archiveHandle;
			m_DiagnosticsPath = diagnosticsPath;
		}

		~ArchiveBase()
		{
			Dispose(false);
		}


		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// With disposing true, the root tree is disposed first, then CoreDispose, then
		/// CloseArchive. From the finalizer only CloseArchive runs, so other managed objects are
		/// not touched there.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				try
				{
					if (disposing)
					{
						if (m_RootDirectory != null)
						{
							m_RootDirectory.Dispose();
						}

						CoreDispose();
					}

					CloseArchive();
				}
				finally
				{
					// Set in finally, so a CloseArchive that throws still marks the archive
					// disposed and a second Dispose does not try to close it again.
					m_Disposed = true;
				}
			}
		}


		/// <summary>
		/// Returns all files in the archive.
		/// </summary>
		public IEnumerable<IFile> GetFiles()
		{
			ScanOnce();
			return m_RootDirectory.GetFiles();
		}

		IEnumerable<IFile> IDirectory.GetFiles(string pattern)
		{
			ScanOnce();
			return m_RootDirectory.GetFiles(pattern);
		}

		bool IDirectory.FileExists(string fileName)
		{
			ScanOnce();
			return m_RootDirectory.FileExists(fileName);
		}

		IFile IDirectory.GetFile(string fileName)
		{
			ScanOnce();
			return m_RootDirectory.GetFile(fileName);
		}

		IEnumerable<IDirectory> IDirectory.GetDirectories()
		{
			ScanOnce();
			return m_RootDirectory.GetDirectories();
		}

		IEnumerable<IDirectory> IDirectory.GetDirectories(string pattern)
		{
			ScanOnce();
			return m_RootDirectory.GetDirectories(pattern);
		}

		bool IDirectory.DirectoryExists(string directoryName)
		{
			ScanOnce();
			return m_RootDirectory.DirectoryExists(directoryName);
		}

		IDirectory IDirectory.GetDirectory(string directoryName)
		{
			ScanOnce();
			return m_RootDirectory.GetDirectory(directoryName);
		}

		string IDirectoryElement.Name
		{
			get 
			{
				// The archive is the root, so it has no name of its own.
				return string.Empty;
			}
		}

		string IDirectoryElement.DiagnosticsPath
		{
			get 
			{
				return m_DiagnosticsPath;
			}
		}

		string IPathProviderInternal.GetInternalPath()
		{
			// An empty prefix, so an element's internal path begins with its first directory name.
			return string.Empty;
		}


		public IntPtr ArchiveHandle
		{
			get
			{
				return m_ArchiveHandle;
			}
		}


		/// <summary>
		/// Scan runs only while no root is stored, so repeated calls reuse the first tree.
		/// </summary>
		protected void ScanOnce()
		{
			if (m_RootDirectory == null)
			{
				m_RootDirectory = Scan();
			}
		}

		protected IDirectory RootDirectory
		{
			get
			{
				return m_RootDirectory;
			}
		}

		/// <summary>
		/// Checks, if the object is not disposed yet. Otherwise an exception is thrown.
		/// </summary>
		/// <exception cref="ObjectDisposedException">if the object is disposed already.</exception>
		protected void ThrowIfDisposed()
		{
			if (m_Disposed)
			{
				throw new ObjectDisposedException("Archive");
			}
		}
	}
}
