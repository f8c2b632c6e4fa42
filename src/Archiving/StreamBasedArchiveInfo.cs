using System;
using System.IO;

namespace Siemens.Automation.Archiving
{
	/// <summary>
	/// Description of a stream based archive.
	/// </summary>
	public class StreamBasedArchiveInfo : ArchiveInfo
	{
		private readonly Stream m_Stream;


		/// <summary>
		/// Initializes a new instance of the <see cref="StreamBasedArchiveInfo"/> class.
		/// </summary>
		/// <param name="stream">The stream containing the archive.</param>
		/// <param name="archiveFormat">The format of the archive.</param>
		/// <param name="dataSourceName">
		/// Name of the data source. It is returned with exception details, if error occurs.
		/// </param>
		public StreamBasedArchiveInfo(Stream stream, ArchiveFormat archiveFormat, string dataSourceName)
			: base(archiveFormat, dataSourceName)
		{
			// Only the stream is required. A null dataSourceName makes error messages fall back to
			// a generic source name.
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			// Only a reference is kept. This class never disposes the stream, so the caller keeps
			// ownership.
			m_Stream = stream;			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StreamBasedArchiveInfo"/> class.
		/// </summary>
		/// <param name="stream">The stream containing the archive.</param>
		/// <param name="archiveFormat">The format of the archive.</param>
		public StreamBasedArchiveInfo(Stream stream, ArchiveFormat archiveFormat)
			: this(stream, archiveFormat, null)
		{
		}


		/// <summary>
		/// Gets the stream containing the archive.
		/// </summary>
		public Stream Stream
		{
			get
			{
				return m_Stream;
			}
		}
	}
}
