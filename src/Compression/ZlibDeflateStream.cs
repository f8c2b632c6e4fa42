using System;
using System.IO;
using Siemens.Automation.Compression.Private;
using Siemens.Automation.Compression.Private.Engines;

namespace Siemens.Automation.Compression
{
    /// <summary>
    /// Provides methods and properties to decompress streams
    /// using the deflate algorithm. This class cannot be inherited.
    /// </summary>
    public sealed class ZlibDeflateStream : Stream
    {
        /// <summary>
        /// Disposing this stream disposes the implementation and its codec, but not the caller's
        /// stream.
        /// </summary>
        private readonly ZlibDeflateStreamBase m_Implementation;
        private bool m_Disposed;
        private static readonly object s_Lock = new object();

        /// <summary>
        /// Gets the underlying base stream.
        /// </summary>
        public Stream BaseStream
        {
            get { return m_Implementation.BaseStream; }
        }

        /// <summary>
        /// Constructs a new ZlibDeflateStream instance.
        /// </summary>
        /// <param name="stream">
        /// Underlying data stream.
        /// </param>
        /// <param name="dictionary">
        /// Optional data dictionary.
        /// <see cref="ZlibDeflateDictionary"/>
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// stream is a null reference.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// The stream cannot be read.
        /// </exception>
        public ZlibDeflateStream(Stream stream, ZlibDeflateDictionary dictionary)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Codec creation, decompression start and dictionary storage run under one static
            // lock, so no two instances start concurrently. An unreadable stream gives
            // InvalidOperationException; a failed engine start gives ArgumentException.
            lock (s_Lock)
            {
                // leaveOpen is true, so the caller keeps ownership of stream.
                m_Implementation = new ZlibDecompressingStream(new Zlib128Codec(stream, true));
                if (dictionary != null)
                {
                    // For decompression the dictionary is only stored; Read hands it to the engine
                    // when inflate asks for it.
                    SetDictionary(dictionary);
                }
            }
        }

        /// <summary>
        /// Releases the resources of this instance.
        /// </summary>
        ~ZlibDeflateStream()
        {
            // The finalizer path leaves m_Implementation alone; it has its own finalizer.
            Dispose(false);
        }

        /// <summary>
        /// Dispose unmanaged objects deterministically.
        /// </summary>
        /// <param name="disposing">
        /// Indicates whether to dispose unmanaged object deterministically.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                // Repeated calls dispose the implementation once; base.Dispose still runs every
                // time.
                if (disposing) m_Implementation.Dispose();
                m_Disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Checks whether the underlying stream can be read.
        /// </summary>
        public override bool CanRead
        {
            get { return m_Implementation.CanRead; }
        }

        /// <summary>
        /// Checks whether the underlying stream can be seek.
        /// </summary>
        public override bool CanSeek
        {
            // Always false; Length, Position, Seek and SetLength all throw NotSupportedException.
            get { return false; }
        }

        /// <summary>
        /// Checks whether the underlying stream can be written to.
        /// </summary>
        public override bool CanWrite
        {
            // False for the decompressing implementation.
            get { return m_Implementation.CanWrite; }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// Called.
        /// </exception>
        public override long Length
        {
            get { throw new NotSupportedException("The property Length is not supported."); }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// Called.
        /// </exception>
        public override long Position
        {
            get { throw new NotSupportedException("The property Position is not supported."); }
            set { throw new NotSupportedException("The property Position is not supported."); }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// Called.
        /// </exception>
        public override IAsyncResult BeginRead(byte[] array, int offset, int length,
                                               AsyncCallback callback, object state)
        {
            throw new NotSupportedException("The method BeginRead is not supported.");
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// Called.
        /// </exception>
        public override IAsyncResult BeginWrite(byte[] array, int offset, int length,
                                                AsyncCallback callback, object state)
        {
            throw new NotSupportedException("The method BeginWrite is not supported.");
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// Called.
        /// </exception>
        public override int EndRead(IAsyncResult asyncResult)
        {
            throw new NotSupportedException("The method EndRead is not supported.");
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// Called.
        /// </exception>
        public override void EndWrite(IAsyncResult asyncResult)
        {
            throw new NotSupportedException("The method EndWrite is not supported.");
        }

        /// <summary>
        /// Does nothing; the stream holds no data to be written.
        /// </summary>
        public override void Flush()
        {
        }

        /// <summary>
        /// Reads a number of decompressed bytes into the specified byte array.
        /// </summary>
        /// <param name="array">
        /// Byte array to contain decompressed data.
        /// </param>
        /// <param name="offset">
        /// Offset indicating where to begin inserting bytes in the buffer.
        /// </param>
        /// <param name="count">
        /// Maximum number of bytes to be decompressed.
        /// </param>
        /// <returns>
        /// The total number of bytes read into the buffer.
        /// </returns>
        /// <exception cref="InvalidDataException">
        /// An error occurs while decompressing data.
        /// </exception>
        public override int Read(byte[] array, int offset, int count)
        {
            // Returns 0 once the compressed data or the base stream is exhausted; decode errors
            // surface as InvalidDataException.
            return m_Implementation.Read(array, offset, count);
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// Called.
        /// </exception>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("The method Seek() is not supported.");
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// Called.
        /// </exception>
        public override void SetLength(long value)
        {
            throw new NotSupportedException("The method SetLength() is not supported.");
        }

        /// <summary>
        /// Passes the call to the underlying implementation, which does not support writing.
        /// </summary>
        /// <param name="array">
        /// Byte array.
        /// </param>
        /// <param name="offset">
        /// Offset in the array.
        /// </param>
        /// <param name="count">
        /// Number of bytes.
        /// </param>
        /// <exception cref="InvalidOperationException">
        /// Called.
        /// </exception>
        public override void Write(byte[] array, int offset, int count)
        {
            // The implementation throws InvalidOperationException here, not NotSupportedException.
            m_Implementation.Write(array, offset, count);
        }

        private void SetDictionary(ZlibDeflateDictionary dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            m_Implementation.SetDictionary(dictionary);
        }
    }
}
