/*
 * Represents one zip entry and reopens it on demand from its stored native file position. OpenRead
 * seeks to that position, opens the entry, registers the file as the archive's current file and
 * wraps the native handle in a ZipReadableStream. A file is built either during a scan, reading
 * the position from the native cursor, or from a saved ZipArchivedFileInfo, copying the position
 * directly.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Archiving.Private
{
    internal sealed class ZipReadableFile : ZipFileBase
    {
        #region Code related to native calls

        private static class NativeMethods
        {
            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl, EntryPoint = "unzOpenCurrentFilePassword", ThrowOnUnmappableChar = true, BestFitMapping = false)]
            internal static extern Int32 UnzOpenCurrentFile(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] String password);

            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl, EntryPoint = "unzGoToFilePos64")]
            internal static extern Int32 UnzGoToFilePos(IntPtr handle, ref UnzipFilePos filePos);

            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, CharSet = CharSet.None, CallingConvention = CallingConvention.Cdecl, EntryPoint = "unzGetFilePos64")]
            internal static extern Int32 UnzGetFilePos(IntPtr handle, ref UnzipFilePos filePos);

        }

        #endregion
        
        private readonly IPathProviderInternal m_ParentDirectory;

        private readonly Int64 m_Size;

        private UnzipFilePos m_Pos;

        private ZipReadableFile(String name, Int64 size, DateTime lastModifiedDate, ZipExtractor archive, IPathProviderInternal parentDirectory)
            : base(archive, name, lastModifiedDate)
        {
            m_ParentDirectory = parentDirectory;
            m_Pos = new UnzipFilePos();
            m_Size = size;
            // Every construction closes whatever entry is current on the archive before the
            // position is read or assigned.
            archive.CloseCurrentFile();
        }

        internal ZipReadableFile(ZipExtractor archive, ZipReadableDirectory parentDirectory, String name, Int64 size, DateTime lastModifiedDate)
            : this(name, size, lastModifiedDate, archive, parentDirectory)
        {
            // The position is taken from wherever the native cursor points right now, so this
            // constructor must run while the entry being built is the archive's current entry.
            var status = NativeMethods.UnzGetFilePos(Archive.ArchiveHandle, ref m_Pos);
            if (status < 0)
            {
                throw new InvalidOperationException("Could not read the file's start position.");
            }
        }

        internal ZipReadableFile(ZipExtractor archive, IPathProviderInternal parentDirectory, ZipArchivedFileInfo fileInfo)
            : this(fileInfo.Name, fileInfo.Size, fileInfo.Timestamp, archive, parentDirectory)
        {
            // No native call is made here, and the copied values are first used when OpenRead
            // seeks to them.
            m_Pos.PosInZipDirectory = (ulong)fileInfo.Position;
            m_Pos.NumOfFile = (ulong)fileInfo.Index;
        }

        /// <summary>
        /// Builds a new record on each access, in the form the third constructor takes, so the
        /// output of GetFileInfos can recreate this file.
        /// </summary>
        public ZipArchivedFileInfo FileInfo => new ZipArchivedFileInfo(Name, m_Size, Timestamp, (long)m_Pos.PosInZipDirectory, (long)m_Pos.NumOfFile);

        public override void Dispose()
        {
            Archive.CloseCurrentFile();
        }

        public override Int64 Size => m_Size;

        public override Stream OpenRead()
        {
            var ptr = Archive.ArchiveHandle;
            //The ZLib seems unable to handle having multiple streams to the same archive open at the same time.
            //Therefore all other streams must be closed before opening a new one.
            Archive.CloseCurrentFile();

            // Seeks by the stored position rather than by name, so no lookup of the entry is
            // needed.
            var status = NativeMethods.UnzGoToFilePos(ptr, ref m_Pos);
            if (status < 0)
            {
                throw new InvalidOperationException("Could not locate the file in the archive.");
            }

            var ret = NativeMethods.UnzOpenCurrentFile(ptr, Archive.GetPasswordString());
            // The file is registered as current before the status check, so it is recorded even
            // when opening fails.
            Archive.SetCurrentFile(this);
            if (ret < 0)
            {
                throw new IOException("Unable to open a zip file's stream.");
            }

            return CreateStream(handle => new ZipReadableStream(handle));
        }

        public override String GetInternalPath()
        {
            // Parent paths end with a slash, so a file "a.txt" under "docs/" yields "docs/a.txt".
            return m_ParentDirectory.GetInternalPath() + Name;
        }

        /// <summary>
        /// Must match the native file-position layout of two 64-bit fields.
        /// </summary>
        internal struct UnzipFilePos
        {
            public UInt64 PosInZipDirectory;
            public UInt64 NumOfFile;
        }
    }
}
