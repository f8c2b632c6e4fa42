using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
	internal abstract class ZipFileBase : FileBase
	{
		// The instance of the class to support the invalidate methodology.
		private ZipStreamBase m_ZipStream;


		protected ZipFileBase(ZipArchiveBase archive, string name, DateTime timeStamp)
			: base(archive, name, timeStamp)
		{
		}


		/// <summary>
		/// Only the stream created most recently is tracked, because each CreateStream call
		/// replaces the reference.
		/// </summary>
		internal void InvalidateStream()
		{
			if (m_ZipStream != null)
			{
				m_ZipStream.Invalidate();
			}
		}

		
		/// <summary>
		/// Gets the archive that the file is in.
		/// </summary>
		protected new ZipArchiveBase Archive
		{
			get
			{
				return (ZipArchiveBase)base.Archive;
			}
		}


		/// <summary>
		/// Creates input stream for ZLIB reading. 
		/// </summary>
		/// <returns>The input stream.</returns>
		protected Stream CreateStream(Func<IntPtr, ZipStreamBase> streamCreator)
		{
			// The creator receives the archive handle, not a handle to an individual file.
			m_ZipStream = streamCreator.Invoke(Archive.ArchiveHandle);
			return m_ZipStream;
		}
	}
}
