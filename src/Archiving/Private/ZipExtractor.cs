/*
 * Reads a zip archive through the native unzip functions. Scan walks every entry and builds a
 * ZipReadableDirectory tree, and each file in that tree stores its native position so it can be
 * reopened on demand. GetFileInfos and GetFile(ZipArchivedFileInfo) form a round trip that saves
 * those positions and recreates files from them. The native handle has one current entry, so
 * scanning and opening a file both close any entry left open first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Siemens.Automation.Archiving.Private
{
    internal sealed class ZipExtractor : ZipArchiveBase
    {
        #region Code related to native calls

        private static class NativeMethods
        {
            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "unzCloseCurrentFile")]
            internal static extern Int32 UnzCloseCurrentFile(IntPtr handle);

            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "unzClose")]
            internal static extern Int32 UnzClose(IntPtr handle);

            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "unzGoToFirstFile")]
            internal static extern Int32 UnzGoToFirstFile(IntPtr handle);

            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "unzGoToNextFile")]
            internal static extern Int32 UnzGoToNextFile(IntPtr handle);

            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "unzGetCurrentFileInfo64")]
            internal static extern Int32 UnzGetCurrentFileInfo(IntPtr handle, out ZlibDllWrapper.UnzipFileInfo fileInfo, Byte[] fileNameArray, UInt32 fileNameBufferSize, IntPtr extraField, UInt32 extraFieldBufferSize, IntPtr comment, UInt32 commentBufferSize);
        }

        #endregion

        /// <summary>
        /// ZipReadableArchiveData is the read-side stream helper handed to the archive data.
        /// </summary>
        public ZipExtractor(ArchiveInfo archiveInfo) : base(new ZipArchiveData(archiveInfo, new ZipReadableArchiveData()))
        {
        }
        
        /// <summary>
        /// Gets a file instance.
        /// </summary>
        /// <param name="fileInfo">The fileInfo containing name and content source.</param>
        /// <returns>A <see cref="IFile"/> instance.</returns>
        public IFile GetFile(ZipArchivedFileInfo fileInfo)
        {
            // Passing the extractor as both the archive and the parent path provider makes the
            // file's internal path the extractor's internal path followed by the stored name.
            ThrowIfDisposed();
            // The name in the file info is the entry's path from the archive's root.
            return new ZipReadableFile(this, this, fileInfo);
        }

        /// <summary>
        /// Gets a mapping between file names and file infos.
        /// </summary>
        /// <returns>A mapping between file names and file infos.</returns>
        public IDictionary<String, ZipArchivedFileInfo> GetFileInfos()
        {
            ScanOnce();
            // Each value comes from ZipReadableFile.FileInfo, so the cast fails if GetFiles yields
            // any other IFile type, and files with equal names keep only the last one seen.
            var infos = new Dictionary<String, ZipArchivedFileInfo>();
            foreach (var file in GetFiles())
            {
                infos[file.Name] = ((ZipReadableFile)file).FileInfo;
            }
            return infos;
        }

        protected override IDirectory Scan()
        {
            // The native cursor is moved below, so any entry opened earlier is closed before the
            // walk starts.
            CloseCurrentFile();

            var status = NativeMethods.UnzGoToFirstFile(ArchiveHandle);
            var rootDir = new ZipReadableDirectory();
            try
            {
                do
                {
                    // Any negative status aborts the scan, and the loop ends normally only when
                    // the next-file call returns -100. Because the body runs before the while
                    // test, a -100 from UnzGoToFirstFile on an archive without entries also throws
                    // here.
                    if (status < 0)
                    {
                        throw new InvalidOperationException("Could not locate the next zip entry.");
                    }
                    // Names are read into a fixed 512-byte buffer, and the decode below takes at
                    // most that many bytes, so a longer stored name is cut to its first 512 bytes.
                    var buffer = new Byte[512];
                    ZlibDllWrapper.UnzipFileInfo info;
                    var infoStatus = NativeMethods.UnzGetCurrentFileInfo(ArchiveHandle, out info, buffer, 512, IntPtr.Zero, 0, IntPtr.Zero, 0);
                    if (infoStatus < 0)
                    {
                        throw new InvalidOperationException("Could not read the name of the current zip entry.");
                    }

                    String fileName = Encoding.UTF8.GetString(buffer, 0, Math.Min((int)info.SizeFilename, buffer.Length));

                    if (fileName.Length > 0)
                    {
                        // Both separators split the name, so an entry stored as "docs/sub/a.txt"
                        // gives the segments ["docs","sub","a.txt"] that are handed to BuildUp.
                        var path = fileName.Split(ZlibDllWrapper.PathSeparators, StringSplitOptions.None);
                        var fileSize = Convert.ToInt64(info.UncompressedSize);
                        DateTime fileTimestamp;
                        try
                        {
                            fileTimestamp = DateTimeConversion.ToDateTime(info.DosDate);
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // A DOS date that DateTimeConversion rejects gives the entry
                            // DateTime.MinValue instead of failing the scan.
                            fileTimestamp = DateTime.MinValue;
                        }

                        rootDir.BuildUp(this, path, fileTimestamp, fileSize);
                    }

                    status = NativeMethods.UnzGoToNextFile(ArchiveHandle);
                } while (status != -100);
            }
            catch
            {
                ((IDisposable)rootDir).Dispose();
                // The partly built tree is disposed before the exception propagates, so a failed
                // scan returns no directory.
                throw;
            }

            return rootDir;
        }

        protected override Int32 CloseFileInZip()
        {
            return NativeMethods.UnzCloseCurrentFile(ArchiveHandle);
        }

        //On 'unzClose' the handle and all open objects will be freed. So further calls to 'unzClose' must fail.
        protected override Int32 CloseZip()
        {
            try
            {
                return NativeMethods.UnzClose(ArchiveHandle);
            }
            catch (ApplicationException)
            {
                //As the object is freed this method is first called by the base class and later by the finalizer.
                return 0;
            }
        }
    }
}
