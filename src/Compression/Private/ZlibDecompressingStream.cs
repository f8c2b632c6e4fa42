using System;
using System.IO;
using System.Security.Permissions;

namespace Siemens.Automation.Compression.Private
{
    /// <summary>
    /// Provides methods and properties to decompress streams
    /// using the deflate algorithm.
    /// </summary>
    internal sealed class ZlibDecompressingStream : ZlibDeflateStreamBase
    {
        /// <summary>
        /// Read position in the codec output buffer. Bytes between it and TotalOutput were decoded
        /// but not yet returned, and carry over to the next Read.
        /// </summary>
        private int m_OutputOffset;
        private bool m_Disposed;

        /// <summary>
        /// Constructs a new DecompressingStream instance.
        /// </summary>
        /// <param name="codec">
        /// Codec working on the underlying data stream.
        /// </param>
        /// <exception cref="InvalidOperationException">
        /// The underlying stream cannot be read.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The decompression could not be started.
        /// </exception>
        [SecurityPermission(SecurityAction.LinkDemand,
            Flags = SecurityPermissionFlag.UnmanagedCode)]
        public ZlibDecompressingStream(Codec codec) : base(codec)
        {
            if (!BaseStream.CanRead)
            {
                throw new InvalidOperationException(
                    "The write-only stream can not be used for reading.");
            }

            if (!codec.StartDecompression())
            {
                throw new ArgumentException("Could not initialize the deflate engine.");
            }

            // Starts with an empty output buffer, so the first Read goes straight to decoding.
            codec.ResetOutputBuffer();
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
                if (disposing)
                {
                    // Ends the native inflate state before base.Dispose disposes the codec and
                    // unpins the buffers it used.
                    Codec.EndDecompression();
                }

                m_Disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The dictionary is applied in Read when inflate reports it is needed.
        /// </summary>
        protected override void SetDictionary()
        {
        }

        /// <summary>
        /// Checks whether the underlying stream can be read.
        /// </summary>
        public override bool CanRead
        {
            get { return BaseStream.CanRead; }
        }

        /// <summary>
        /// Checks whether the underlying stream can be written to.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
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
            if (!BaseStream.CanRead)
            {
                throw new InvalidOperationException("Cannot read from the deflate stream.");
            }

            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            // An offset equal to the array length throws, even when count is 0.
            if (array.Length <= offset)
            {
                throw new ArgumentException(
                    "The offset is greater or equal to the length", "offset");
            }

            int destination = offset;
            // Example: array of 10, offset 4, count 100 reads at most 6 bytes.
            int remainingLength = Math.Min(count, array.Length - offset);

            int length;
            int retVal = 0;

            while (true)
            {
                // Copies output left from an earlier decode step first.
                length = Math.Min(remainingLength,
                                  (int) Codec.TotalOutput() - m_OutputOffset);
                if (length > 0)
                {
                    Array.Copy(Codec.OutputBuffer, m_OutputOffset, array, destination, length);
                    m_OutputOffset += length;
                    destination += length;
                    remainingLength -= length;
                }

                //Reach the end of the array to decompress.
                if (remainingLength < 1 || (retVal == 1 && Codec.TotalOutput() == 0))
                {
                    // 1 is zlib's stream-end result; stop once its output has been copied.
                    break;
                }

                // Space is still left here, so all pending output was copied and resetting the
                // buffer below loses nothing. The previous decode result is checked only after its
                // output was copied.
                Validate(retVal);

                //Fills the input buffer with data to be decompressed.
                if (Codec.FillInputBufferForDecompression()) break;

                //Reset the current offset.
                m_OutputOffset = 0;

                //Reset the output buffer.
                Codec.ResetOutputBuffer();

                //Decompresses the specific bytes.
                retVal = Codec.Decompress(CompressionFlush.NoFlush);

                //Sets the dictionary to decompress.
                if (retVal == (int) CompressionResult.NeedDictionary)
                {
                    // retVal stays NeedDictionary, which Validate accepts, so the next pass
                    // decodes again with the dictionary set. Without one, the error code makes
                    // Validate throw on the next pass.
                    if (Dictionary != null)
                    {
                        Codec.SetDictionaryForDecompression(Dictionary);
                    }
                    else
                    {
                        retVal = (int) CompressionResult.ErrorMissingDictionary;
                    }
                }
            }

            // Bytes copied by this call; 0 tells the caller the data is exhausted.
            return destination - offset;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// If call method.
        /// </exception>
        public override void Write(byte[] array, int offset, int count)
        {
            throw new InvalidOperationException("Cannot write to the inflate stream.");
        }

        /// <summary>
        /// Non-negative codes are success or progress, and ErrorEndCompression is tolerated too.
        /// Any other code throws InvalidDataException.
        /// </summary>
        private static void Validate(int retVal)
        {
            //Successful decompression or reach the end
            //of the compressed bytes.
            if (retVal >= 0 || retVal == (int) CompressionResult.ErrorEndCompression)
            {
                return;
            }

            string message;
            switch (retVal)
            {
                case (int) CompressionResult.ErrorStream:
                    message = "A stream error during decompression.";
                    break;
                    
                case (int) CompressionResult.ErrorData:
                    message = "A data error during decompression.";
                    break;

                case (int) CompressionResult.ErrorMemory:
                    message = "A memory error during decompression.";
                    break;

                case (int) CompressionResult.ErrorVersion:
                    message = "A version error during decompression.";
                    break;

                case (int) CompressionResult.ErrorMissingDictionary:
                    message = "A dictionary is needed but missing.";
                    break;
                
                default:
                    message = "An unspecified error during decompression.";
                    break;
            }

            throw new InvalidDataException(message);
        }
    }
}
