using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Siemens.Automation.Archiving.Private
{
    /// <summary>
    /// Read-only stream over the entry that is currently open in the archive handle.
    /// </summary>
    internal sealed class ZipReadableStream : ZipStreamBase
    {
        #region Code related to native Zlib calls

        private static class NativeMethods
        {
            [DllImport(ZlibDllWrapper.AssemblyName, ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, EntryPoint = "unzReadCurrentFile")]
            internal static extern int UnzReadCurrentFile(IntPtr handle, Byte[] buffer, uint count);
        }

        #endregion

        /// <summary>
        /// A single buffer shared by all instances; Interlocked hands it to one reader at a time,
        /// and concurrent readers allocate their own.
        /// </summary>
        private static byte[] s_SharedBuffer;

        internal ZipReadableStream(IntPtr zipHandle) : base(zipHandle)
        {
        }

        public override Boolean CanRead => !IsInvalid;

        public override Boolean CanWrite => false;

        /// <summary>
        /// Reads a number of bytes from the current stream and advances the position within the stream by the number of bytes read.
        /// </summary>
        /// <param name="array">The byte array to read from the stream.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin reading bytes from the current stream.</param>
        /// <param name="count">The maximum number of bytes to be read from the current stream.</param>
        /// <returns>The total number of bytes read into the buffer. This might be less than the number of bytes requested if that number of bytes are not currently available or zero if the end of the stream is reached.</returns>
        public override Int32 Read(Byte[] array, Int32 offset, Int32 count)
        {
            CheckOperationArguments(array, offset, count);

            if (count == 0)
            {
                return 0;
            }

             // Native reads go into a scratch buffer starting at index 0, so the caller's offset
             // is applied during the copy.
             byte[] buffer = RentBuffer(count);
            try
            {
                int result = NativeMethods.UnzReadCurrentFile(ObjectHandle, buffer, (uint)count);

                if (result > 0)
                {
                    Array.Copy(buffer, 0, array, offset, result);
                }

                // A result of 0 means end of entry; positive results are byte counts.
                if (result >= 0)
                {
                    return result;
                }

                // Negative codes come from zlib (-1 to -6) and minizip (-100 to -105) and are
                // mapped to exception types.
                switch (result)
                {
                    case -1:
                        throw new IOException("Unspecified IO error while reading.");
                    case -2:
                        throw new IOException("Stream error while decompressing.");
                    case -3:
                        throw new InvalidDataException("Data error while decompressing.");
                    case -4:
                        throw new IOException("Memory error while decompressing.");
                    case -5:
                    case -6:
                        throw new IOException("Buffer error while decompressing.");
                    case -100:
                        throw new InvalidDataException("Unexpected end of file list.");
                    case -102:
                        throw new InvalidDataException("Missing data or invalid data format.");
                    case -103:
                        throw new InvalidDataException("Invalid zip file format.");
                    case -104:
                        throw new IOException("Internal error while reading.");
                    case -105:
                        throw new InvalidDataException("Invalid check sum while reading.");
                    default:
                        throw new IOException("Unspecified error while reading.");
                }
            }
            finally
            {
                ReturnBuffer(buffer);
            }
        }

        private static byte[] RentBuffer(int minimumSize)
        {
            byte[] buffer = Interlocked.Exchange(ref s_SharedBuffer, null);
            // A buffer that is too small is dropped, so the shared slot keeps the larger buffer
            // only if it is returned later.
            if (buffer == null || buffer.Length < minimumSize)
            {
                return new byte[minimumSize];
            }
            return buffer;
        }

        private static void ReturnBuffer(byte[] buffer)
        {
            // The last returned buffer wins, and any other buffer is left to the garbage
            // collector.
            Interlocked.Exchange(ref s_SharedBuffer, buffer);
        }

        /// <summary>
        /// Writes a sequence of bytes to the current stream and advances the current position within the stream by the number of bytes written.
        /// </summary>
        /// <param name="array">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        /// <exception cref="IOException">Always. This stream is not writable.</exception>
        public override void Write(Byte[] array, Int32 offset, Int32 count)
        {
            throw new IOException("The method Write() cannot be called on a read only stream.");
        }
    }
}
