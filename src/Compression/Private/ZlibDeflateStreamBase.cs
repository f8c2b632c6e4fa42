using System;
using System.IO;
using System.Security.Permissions;

namespace Siemens.Automation.Compression.Private
{
    /// <summary>
    /// Provides methods and properties to decompress streams
    /// using the deflate algorithm.
    /// </summary>
    internal abstract class ZlibDeflateStreamBase : IDisposable
    {
        /// <summary>
        /// Owned: Dispose(true) disposes it; finalization leaves it to the codec's own finalizer.
        /// </summary>
        private readonly Codec m_Codec;
        private bool m_Disposed;
        private ZlibDeflateDictionary m_Dictionary;

        /// <summary>
        /// Hook run after the dictionary changes; a decompressor may do nothing here and read
        /// Dictionary later.
        /// </summary>
        protected abstract void SetDictionary();

        /// <summary>
        /// Checks whether the underlying stream can be read.
        /// </summary>
        public abstract bool CanRead { get; }

        /// <summary>
        /// Checks whether the underlying stream can be written to.
        /// </summary>
        public abstract bool CanWrite { get; }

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
        public abstract int Read(byte[] array, int offset, int count);

        /// <summary>
        /// Writes bytes to the stream.
        /// </summary>
        public abstract void Write(byte[] array, int offset, int count);

        /// <summary>
        /// Constructs a new instance working with the given codec.
        /// </summary>
        /// <param name="codec">
        /// Codec working on the underlying data stream.
        /// </param>
        [SecurityPermission(SecurityAction.LinkDemand,
            Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected ZlibDeflateStreamBase(Codec codec)
        {
            m_Codec = codec;
        }

        /// <summary>
        /// Closes the stream and releases any associated resources.
        /// </summary>
        ~ZlibDeflateStreamBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose managed and unmanaged objects 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (m_Disposed)
            {
                return;
            }

            if (disposing)
            {
                m_Codec.Dispose();
            }

            m_Disposed = true;
        }

        internal void SetDictionary(ZlibDeflateDictionary dictionary)
        {
            // Stored before the hook runs so the override can read it through Dictionary.
            m_Dictionary = dictionary;
            SetDictionary();
        }

        /// <summary>
        /// Gets the underlying base stream.
        /// </summary>
        public Stream BaseStream
        {
            get { return m_Codec.Stream; }
        }
        
        protected ZlibDeflateDictionary Dictionary
        {
            get { return m_Dictionary; }
        }

        protected internal Codec Codec
        {
            get { return m_Codec; }
        }
    }
}
