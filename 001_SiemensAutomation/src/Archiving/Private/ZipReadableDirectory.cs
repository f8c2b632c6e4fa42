using System.Diagnostics.CodeAnalysis;
using System;
using System.Security.Permissions;

namespace Siemens.Automation.Archiving.Private
	{
	/// <summary>
	/// A directory <c>class</c> that can build itself up while the ZIP archived is being enumerated.
	/// </summary>
	internal sealed class ZipReadableDirectory : ReadableDirectory
		{
		#region Create

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		private ZipReadableDirectory (IPathProviderInternal parentDirectory, string name) : base (parentDirectory, name)
			{
			}

		/// <summary>
		/// The parameterless form is the root directory used by Scan.
		/// </summary>
		public ZipReadableDirectory () : base ()
		    {
		    }

	    #endregion

		#region Methods

		/// <summary>
		/// Creates a file entry belonging to this directory.
		/// </summary>
		protected override IFile CreateFile (IDirectory archive, string name, long size, DateTime timestamp)
			{
			// The cast holds only for directories built up from a ZipExtractor scan.
			return new ZipReadableFile ((ZipExtractor) archive, this, name, size, timestamp);
			}

		/// <summary>
		/// Creates a sub directory of this directory.
		/// </summary>
		protected override ReadableDirectory CreateDirectory (string name)
			{
			// Subdirectories keep this directory as parent so that internal paths can be put
			// together.
			return new ZipReadableDirectory (this, name);
			}

		#endregion
		}
	}
