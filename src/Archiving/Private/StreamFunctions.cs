using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Archiving.Private
{
    /// <summary>
    /// Adapts a .NET Stream to the zlib file-function table, so minizip does its I/O through
    /// managed callbacks. The instance must outlive the native archive handle, or the delegates can
    /// be collected while native code still calls them.
    /// </summary>
    internal class StreamFunctions
    {
        /// <summary>Delegate for the function "Open" defined by ZlibFileFuncDef (zip.h, unzip.h)</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate IntPtr OpenFileFunc(IntPtr opaque, String filename, Int32 mode);

        /// <summary>Delegate for the function "Read" defined by ZlibFileFuncDef (zip.h, unzip.h)</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate Int32 ReadFileFunc(IntPtr opaque, String filename, [Out] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] Byte[] buffer, Int32 size);

        /// <summary>Delegate for the function "Write" defined by ZlibFileFuncDef (zip.h, unzip.h)</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate Int32 WriteFileFunc(IntPtr opaque, String filename, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] Byte[] buffer, Int32 size);

        /// <summary>Delegate for the function "Tell" defined by ZlibFileFuncDef (zip.h, unzip.h)</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate Int64 TellFileFunc(IntPtr opaque, [In] [MarshalAs(UnmanagedType.LPStr)] String filename);

        /// <summary>Delegate for the function "Seek" defined by ZlibFileFuncDef (zip.h, unzip.h)</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate Int64 SeekFileFunc(IntPtr opaque, String filename, Int64 offset, Int32 origin);

        /// <summary>Delegate for the function "Close" defined by ZlibFileFuncDef (zip.h, unzip.h)</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate Int32 CloseFileFunc(IntPtr opaque, String filename);

        /// <summary>Delegate for the function "TestError" defined by ZlibFileFuncDef (zip.h, unzip.h)</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate Int32 TesterrorFileFunc(IntPtr opaque, String filename);
        
        /// <summary>
        /// Backing field for readonly property <see cref="Instance" />.
        /// </summary>
        private readonly ZlibFileFunc m_FileFunc;

        /// <summary>
        /// Underlying stream.
        /// </summary>
        private readonly Stream m_Stream;
        
        /// <summary>
        /// Handle to stream file name.
        /// </summary>
        private GCHandle m_Handle;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="StreamFunctions"/> class.
        /// </summary>
        /// <param name="stream">Underlying stream.</param>
        public StreamFunctions(Stream stream)
        {
            m_Stream = stream;
            // Opaque stays zero; each callback reaches m_Stream through this instance instead of a
            // native pointer.
            m_FileFunc = new ZlibFileFunc {
                Opaque = IntPtr.Zero,
                OpenFile = StreamOpen,
                ReadFile = StreamRead,
                WriteFile = StreamWrite,
                TellFile = StreamTell,
                SeekFile = StreamSeek,
                ErrorFile = StreamError,
                CloseFile = StreamClose
            };
        }

        /// <summary>
        /// The pinned string's address serves as the non-null file handle that minizip requires.
        /// Only one handle is kept, so a second open overwrites the first without freeing it.
        /// </summary>
        public IntPtr StreamOpen(IntPtr opaque, String filename, Int32 mode)
        {
            m_Handle = GCHandle.Alloc(filename, GCHandleType.Pinned);
            return m_Handle.AddrOfPinnedObject();
        }

        public Int32 StreamRead(IntPtr opaque, String filename, [Out] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] Byte[] buffer, Int32 size)
        {
            // Returns 0 at end of stream, which minizip reads as a short read.
            return m_Stream.Read(buffer, 0, size);
        }

        public Int32 StreamWrite(IntPtr opaque, String filename, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] Byte[] buffer, Int32 size)
        {
            m_Stream.Write(buffer, 0, size);
            // Always reports the full size, because Stream.Write either writes everything or
            // throws.
            return size;
        }

        public Int64 StreamTell(IntPtr opaque, String filename)
        {
            return m_Stream.Position;
        }

        /// <summary>
        /// Returns 0 on success, -1 on a position mismatch or an unknown origin, and -2 on an
        /// IOException. The numeric origin is cast directly, so 0, 1 and 2 map to Begin, Current
        /// and End.
        /// </summary>
        public Int64 StreamSeek(IntPtr opaque, String filename, Int64 offset, Int32 origin)
        {
            try
            {
                var seekOrigin = (SeekOrigin)origin;

                switch (seekOrigin)
                {
                    case SeekOrigin.Begin:
                        return m_Stream.Seek(offset, seekOrigin) == offset ? 0 : -1;

                    case SeekOrigin.Current:
                        // The left operand is evaluated first, so the expected position is
                        // computed before Seek moves the stream.
                        return (m_Stream.Position + offset) == m_Stream.Seek(offset, seekOrigin) ? 0 : -1;
                    case SeekOrigin.End:
                        // Seeking -22 from End on a 100-byte stream gives 78, which equals Length
                        // plus the offset, so the call succeeds.
                        return (m_Stream.Seek(offset, seekOrigin) == m_Stream.Length + offset) ? 0 : -1;
                    default:
                        return -1;
                }
            }
            catch (IOException)
            {
                return -2;
            }
        }

        public Int32 StreamClose(IntPtr opaque, String filename)
        {
            // Returns 0 without closing the stream; its lifetime is controlled by Free.
            return 0;
        }

        public Int32 StreamError(IntPtr opaque, String filename)
        {
            return 0;
        }

        public ZlibFileFunc Instance => m_FileFunc;

        /// <summary>
        /// Safe to call repeatedly, since the handle is only freed while it is still allocated.
        /// </summary>
        public virtual void Free()
        {
            if (m_Handle.IsAllocated)
            {
                m_Handle.Free();
            }
        }
    }
}
