using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Siemens.Automation.Compression.Private
{
    /// <summary>
    /// Base for the native zlib bindings. Both 32 KiB buffers stay pinned for the object's lifetime
    /// so native code can keep pointers into them between calls.
    /// </summary>
    internal abstract class Codec : IDisposable
    {
        /// <summary>
        /// Also the most read from the base stream at once and the most copied per
        /// FillInputBufferForCompression call.
        /// </summary>
        internal const int BufferSize = 32768;

        private bool m_Disposed;

        private readonly byte[] m_InputBuffer = new byte[BufferSize];
        private readonly byte[] m_OutputBuffer = new byte[BufferSize];
        private readonly Stream m_Stream;
        private readonly bool m_LeaveOpen;
        protected GCHandle InputHandle;
        protected GCHandle OutputHandle;

        /// <summary>
        /// zlib export names that derived classes bind to.
        /// </summary>
        protected static class FunctionNames
        {
            public const string DeflateInit = "deflateInit_";
            public const string DeflateSetDictionary = "deflateSetDictionary";
            public const string Deflate = "deflate";
            public const string DeflateEnd = "deflateEnd";
            public const string InflateInit = "inflateInit_";
            public const string InflateSetDictionary = "inflateSetDictionary";
            public const string Inflate = "inflate";
            public const string InflateEnd = "inflateEnd";
            public const string Version = "zlibVersion";
        }

        /// <summary>
        /// The handles are freed only in Dispose or the finalizer; until then the GC cannot move
        /// the buffers.
        /// </summary>
        protected Codec(Stream stream, bool leaveOpen)
        {
            m_Stream = stream;
            m_LeaveOpen = leaveOpen;

            InputHandle = GCHandle.Alloc(m_InputBuffer, GCHandleType.Pinned);
            OutputHandle = GCHandle.Alloc(m_OutputBuffer, GCHandleType.Pinned);
        }

        public Stream Stream
        {
            get { return m_Stream; }
        }

        //Writes the current output buffer to the underlying
        //stream and resets the output buffer.
        internal void WriteAndResetBuffer()
        {
            // Nothing is written when no output was produced since the last reset.
            if (TotalOutput() <= 0) return;
            WriteBuffer();
            ResetOutputBuffer();
        }

        //Fills the input buffer with uncompressed data
        //to be compressed.
        internal void FillInputBufferForCompression(byte[] array, int sourceIndex,
                                                    int remainingLength)
        {
            // Copies at most BufferSize bytes, so the caller loops. Example: 50000 bytes go in as
            // 32768, then 17232.
            ThrowIfDisposed();

            //How many bytes to copy?
            int length = Math.Min(remainingLength, BufferSize);

            //Copy the content of array to m_InputBuffer.
            Array.Copy(array, sourceIndex, m_InputBuffer, 0, length);

            //Set the available input in the native io receiver object.
            ResetInputBuffer(length);
        }

        //Fills the input buffer with compressed data to be decompressed.
        //Returns true if reach the end of the stream.
        internal bool FillInputBufferForDecompression()
        {
            // Reads only after the engine consumed all earlier input, so unprocessed bytes are
            // never overwritten. Returns true when the base stream yields 0 bytes.
            ThrowIfDisposed();

            //Fills the input buffer with data to be decompressed.
            if (AvailableInput() == 0)
            {
                //Load the input buffer.
                int length = Stream.Read(m_InputBuffer, 0, BufferSize);
                // Runs for a zero-length read too, so the engine sees no available input.
                ResetInputBuffer(length);
                if (length < 1)
                {
                    return true;
                }
            }

            return false;
        }

        internal byte[] OutputBuffer
        {
            get { return m_OutputBuffer; }
        }

        /// <summary>
        /// Calls Compress with Finish until it returns nonzero, draining output after each call.
        /// Output is discarded when the stream is not writable. Always returns 0.
        /// </summary>
        protected int FlushCompression()
        {
            ThrowIfDisposed();

            int retVal;
            do
            {
                retVal = Compress(CompressionFlush.Finish);
                if (TotalOutput() > 0)
                {
                    if (Stream.CanWrite)
                    {
                        //Writes data in the output buffer to the underlying stream.
                        WriteBuffer();
                    }
                    
                    //Reset the output buffer.
                    ResetOutputBuffer();
                }
            } while (retVal == 0);

            return 0;
        }

        ~Codec()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The stream is disposed only on explicit disposal and without leaveOpen; the handles are
        /// freed in both paths. m_Disposed is set even if a step throws, so the body never runs
        /// twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_Disposed)
            {
                return;
            }

            try
            {
                if (disposing && !m_LeaveOpen)
                {
                    m_Stream.Dispose();
                }
                // GCHandle is a struct passed by value, so the fields still report IsAllocated
                // afterwards; m_Disposed prevents a second Free.
                FreeIfAllocated(InputHandle);
                FreeIfAllocated(OutputHandle);
            }
            finally
            {
                m_Disposed = true;
            }
        }

        private void WriteBuffer()
        {
            ThrowIfDisposed();
            // TotalOutput counts bytes produced since the last ResetOutputBuffer, so it is the
            // fill length of the output buffer.
            m_Stream.Write(m_OutputBuffer, 0, (int)TotalOutput());
        }

        private static void FreeIfAllocated(GCHandle handle)
        {
            if (!handle.IsAllocated) return;
            handle.Free();
        }

        private void ThrowIfDisposed()
        {
            if (m_Disposed)
            {
                throw new ObjectDisposedException("Zlib codec");
            }
        }

        protected abstract void ResetInputBuffer(int length);

        #region Platform Invoke Functions.

        //Starts a new compression.
        protected internal abstract bool StartCompression(CompressionLevel compressionLevel);

        //Sets dictionary used in the new compression.
        protected internal abstract int SetDictionaryForCompression(
            ZlibDeflateDictionary dictionary);

        //Compresses the specific bytes.
        protected internal abstract int Compress(CompressionFlush flush);

        //Ends the current compression.
        protected internal abstract int EndCompression();

        //Starts a new decompression.
        protected internal abstract bool StartDecompression();

        //Sets dictionary for the new decompression.
        protected internal abstract int SetDictionaryForDecompression(
            ZlibDeflateDictionary dictionary);

        //Decompresses the specific bytes.
        protected internal abstract int Decompress(CompressionFlush flush);

        //Ends the current decompression.
        protected internal abstract int EndDecompression();

        //Returns the number of available input bytes.
        protected internal abstract uint AvailableInput();

        //Returns the number of available output bytes.
        protected internal abstract uint AvailableOutput();

        //Returns the total number of input bytes processed.
        protected internal abstract uint TotalInput();

        //Returns the total number of output bytes processed.
        protected internal abstract uint TotalOutput();

        //Resets the number of available output bytes and the total number of bytes processed.
        protected internal abstract void ResetOutputBuffer();

        #endregion
    }
}
