/*
 * Holds a directory's files and subdirectories in two name-keyed collections and answers
 * IDirectory queries from them. Each node keeps its parent, and its diagnostics path and internal
 * path are built by walking up that chain, appending the node's name and a backslash. Derived
 * builders fill the tree through AddFile, AddSubdirectory and TryGetSubdirectory. Disposal walks
 * the tree downward, disposing every file and then every subdirectory.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// Implementation of elements accessed by path.
	/// </summary>
	internal abstract class DirectoryBase : IDirectory, IPathProviderInternal
	{
		private readonly IPathProviderInternal m_ParentDirectory;
		private readonly string m_Name;
		private readonly IDirectoryElementExtendedEnumerableInternal<IDirectory> m_Subdirectories;
		private readonly IDirectoryElementExtendedEnumerableInternal<IFile> m_Files;
		private bool m_Disposed;


		protected DirectoryBase(IPathProviderInternal parentDirectory, string name)
		{
			m_ParentDirectory = parentDirectory;
			m_Name = name;

			m_Subdirectories = new DirectoryElementExtendedEnumerable<IDirectory>();
			m_Files = new DirectoryElementExtendedEnumerable<IFile>();
		}

		string IDirectoryElement.Name
		{
			get 
			{
				return m_Name;
			}
		}


		public string DiagnosticsPath
		{
			get
			{
				// A node with no parent yields an empty path; otherwise the parent's path is
				// followed by this name and a backslash, so parent "a\" and name "b" give "a\b\".
				// An empty name adds nothing.
				return m_ParentDirectory == null ? string.Empty :
					m_ParentDirectory.DiagnosticsPath + (string.IsNullOrEmpty(m_Name) ? string.Empty : m_Name + "\\");
			}
		}
	

		IEnumerable<IFile> IDirectory.GetFiles()
		{
			return m_Files;
		}

		IEnumerable<IFile> IDirectory.GetFiles(string pattern)
		{
			return m_Files.Select(pattern);
		}

		bool IDirectory.FileExists(string fileName)
		{
			return m_Files.Contains(fileName);
		}

		IFile IDirectory.GetFile(string fileName)
		{
			return m_Files[fileName];
		}

		IEnumerable<IDirectory> IDirectory.GetDirectories()
		{
			return m_Subdirectories;
		}

		IEnumerable<IDirectory> IDirectory.GetDirectories(string pattern)
		{
			return m_Subdirectories.Select(pattern);
		}

		bool IDirectory.DirectoryExists(string directoryName)
		{
			return m_Subdirectories.Contains(directoryName);
		}
		
		IDirectory IDirectory.GetDirectory(string directoryName)
		{
			return m_Subdirectories[directoryName];
		}


		public string GetInternalPath()
		{
			// An empty name returns at once without consulting the parent, so a root with a null
			// parent never dereferences it.
			return string.IsNullOrEmpty(m_Name) ? string.Empty : (m_ParentDirectory.GetInternalPath() + m_Name + "\\" );
		}

		~DirectoryBase()
		{
			Dispose(false);
		}


		void IDisposable.Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The finalizer passes false, so children, which are managed objects, are only disposed on
		/// an explicit Dispose.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				try
				{
					if (disposing)
					{
						DisposeDirectory();
					}
				}
				finally
				{
					m_Disposed = true;
				}
			}
		}

		/// <summary>
		/// Files and subdirectories are disposed in sorted name order; each subdirectory recurses
		/// into its own contents.
		/// </summary>
		protected virtual void DisposeDirectory()
		{
			foreach (IFile file in m_Files)
			{
				file.Dispose();
			}
			foreach (IDirectory directory in m_Subdirectories)
			{
				directory.Dispose();
			}
		}


		protected void AddFile(IFile file)
		{
			// The name must be new in this directory: the collection's Add rejects a duplicate,
			// compared case-insensitively.
			m_Files.Add(file);
		}

		protected void AddSubdirectory(IDirectory directory)
		{
			m_Subdirectories.Add(directory);
		}

		/// <summary>
		/// Gets a subdirectory with the specified name.
		/// </summary>
		/// <param name="name">The name of subdirectory.</param>
		/// <returns>The existing subdirectory, if it is already created; otherwise, null.</returns>
		protected IDirectory TryGetSubdirectory(string name)
		{
			IDirectory subdirectory;
			// Returns null rather than throwing, letting a builder choose between reusing and
			// creating a subdirectory.
			if (!m_Subdirectories.TryGet(name, out subdirectory))
			{
				return null;
			}

			return subdirectory;
		}

		protected IPathProviderInternal Parent
		{
			get
			{
				return m_ParentDirectory;
			}
		}

		protected bool IsEmpty
		{
			get
			{
				return m_Files.IsEmpty && m_Subdirectories.IsEmpty;
			}
		}
	}
}
