/*
 * Builds a directory tree from flat entry paths, one entry per BuildUp call, creating intermediate
 * directories as needed. Derived classes supply the concrete file and directory objects through
 * CreateFile and CreateDirectory.
 */
using System.Collections.Generic;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// A directory to be created by extracting data from an archive.
	/// </summary>
	/// <remarks>
	/// It contains information on name, size and timestamp of any file included.
	/// </remarks>
	internal abstract class ReadableDirectory : DirectoryBase
	{
		protected abstract IFile CreateFile(IDirectory archive, string name, long size, System.DateTime timestamp);

		protected abstract ReadableDirectory CreateDirectory(string name);


#region Constructors

		protected ReadableDirectory(IPathProviderInternal parentDirectory, string name)
			: base(parentDirectory, name)
		{
		}
		
		// For creating root directories
		protected ReadableDirectory()
			: this(null, string.Empty)
		{
		}

#endregion

		internal void BuildUp(IDirectory archive, IList<string> path, System.DateTime timestamp, long size)
		{
			BuildUpInternal(archive, path, timestamp, size, 0);
		}

		private void BuildUpInternal(IDirectory archive, IList<string> path, System.DateTime timestamp, long size, int startIndex)
		{
			// Empty segments are skipped. For ["a", "", "b.txt"], directory "a" is found or
			// created, the empty segment is passed over, and "b.txt" becomes a file in "a".
			string entryName = path[startIndex];
			while (string.IsNullOrEmpty(entryName) && ++startIndex < path.Count)
			{
				entryName = path[startIndex];
			}

			// Only empty segments remained. For ["a", ""] this leaves directory "a" created with
			// nothing inside it.
			if (startIndex == path.Count)
			{
				return;
			}

			if (startIndex == path.Count - 1)
			{
				AddFile(CreateFile(archive, entryName, size, timestamp));
			}
			else
			{
				ReadableDirectory subdirectory;
				IDirectory subdirectoryBase = TryGetSubdirectory(entryName);
				if (subdirectoryBase == null)
				{
					subdirectory = CreateDirectory(entryName);
					AddSubdirectory(subdirectory);
				}
				else
				{
					// Relies on every subdirectory in this tree having been created through
					// CreateDirectory.
					subdirectory = (ReadableDirectory)subdirectoryBase;
				}

				subdirectory.BuildUpInternal(archive, path, timestamp, size, startIndex + 1);
			}
		}
	}
}
