/*
 * Lists the entries of a zip-format .mpk archive and opens a chosen entry as XML. The listing
 * opens the archive once and yields only the file and entry name. GetXml then reopens the archive
 * and decompresses the entry with a zlib deflate stream primed with a fixed preset dictionary.
 * Every stream it opens is kept, so Dispose can close them from the reader outward.
 */
namespace Siemens.Automation.CompatibilityCheck.MetaAccess
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Xml;
	using Archiving;
	using Archiving.Private;
	using Compression;
	
	
	internal sealed class MetaEntry : IDisposable
	{
		private const string s_PresetDictionary = "<./>\r\n";
		private readonly FileInfo m_FileInfo;
		private readonly string m_EntryName;
		private FileStream m_Stream;
		private IDirectory m_Archive;
		private Stream m_FileStream;
		private ZlibDeflateStream m_DeflateStream;
		private XmlReader m_XmlReader;
		
		
		#region [Constructors]
		internal MetaEntry(FileInfo metaFileInfo, string entryName)
		{
			m_FileInfo = metaFileInfo;
			m_EntryName = entryName;
		}
		#endregion
		
		#region [Methods]
		public static IEnumerable<MetaEntry> GetEntries(FileInfo mpkFileInfo)
		{
			// A missing file yields an empty sequence.
			if (!mpkFileInfo.Exists)
			{
				yield break;
			}

			using (FileStream fileStream = mpkFileInfo.OpenRead())
			{
				ZipExtractor extractor;
				try
				{
					extractor = new ZipExtractor(new StreamBasedArchiveInfo(fileStream, ArchiveFormat.Zip));
				}
				catch (Exception e)
				{
					// Because this is an iterator, the exception surfaces when enumeration starts,
					// not at the call.
					throw new IOException($"Unable to open MPK file {fileStream.Name} ({fileStream.Length} bytes)", e);
				}

				using (IDirectory archive = extractor)
				{
					// The archive and the file stream stay open until enumeration finishes or the
					// enumerator is disposed.
					foreach (IFile file in archive.GetFiles())
						yield return new MetaEntry(mpkFileInfo, file.Name);
				}
			}
		}
		#endregion
		
		
		#region [Properties]
		internal string Name
		{
			get { return m_EntryName; }
		}
		#endregion
		
		
		#region [Methods]
		internal XmlReader GetXml()
		{
				// If the file no longer exists, nothing is opened and the reader field is returned
				// unchanged, null on a first call.
				if (m_FileInfo.Exists)
				{
					m_Stream = m_FileInfo.OpenRead();
					m_Archive = new ZipExtractor(new StreamBasedArchiveInfo(m_Stream, ArchiveFormat.Zip));
					
					IFile metaEntry = m_Archive.GetFile(m_EntryName);
					m_FileStream = metaEntry.OpenRead();
					m_DeflateStream = new ZlibDeflateStream(m_FileStream, new ZlibDeflateDictionary(Encoding.GetEncoding(1252).GetBytes(s_PresetDictionary)));
					m_XmlReader = XmlReader.Create(m_DeflateStream);
				}
			return m_XmlReader;
		}


		/// <summary>
		/// Disposes in reverse order of creation. Each field is checked for null, so this also
		/// works when GetXml was never called or found no file.
		/// </summary>
		public void Dispose()
		{
			if (m_XmlReader != null)
				m_XmlReader.Dispose();
			if (m_DeflateStream != null)
				m_DeflateStream.Dispose();
			if (m_FileStream != null)
				m_FileStream.Dispose();
			if (m_Archive != null)
				m_Archive.Dispose();
			
			if (m_Stream != null)
				m_Stream.Dispose();
		}
		#endregion
	}
}
