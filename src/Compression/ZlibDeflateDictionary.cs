using System;
using System.Collections.Generic;

namespace Siemens.Automation.Compression
{
    /// <summary>
    /// This class represents a dictionary that is predefined for
    /// the deflation-based data compression. Decompression cannot
    /// be performed when a dictionary is used on compression but not
    /// on decompression or vice versa.
    /// </summary>
    public sealed class ZlibDeflateDictionary
    {
        /// <summary>
        /// Matches the 32 KiB deflate window.
        /// </summary>
        private const int MaximumDictionaryLength = 32768;

        private readonly byte[] m_DictionaryArray;

        /// <summary>
        /// Length of the underlying dictionary array.
        /// </summary>
        public int Length
        {
            get { return m_DictionaryArray.Length; }
        }

        /// <summary>
        /// Underlying dictionary array.
        /// </summary>
        public ICollection<byte> Value
        {
            get { return m_DictionaryArray; }
        }

        /// <summary>
        /// Creates a new instance of the ZlibDeflateDictionary
        /// class.
        /// </summary>
        /// <param name="dictionaryArray">
        /// Dictionary array.
        /// </param>
        public ZlibDeflateDictionary(byte[] dictionaryArray)
        {
            if (dictionaryArray == null)
            {
                throw new ArgumentNullException("dictionaryArray");
            }

            if (dictionaryArray.Length > MaximumDictionaryLength)
            {
                throw new ArgumentException(
                    string.Format("dictionaryArray has more than {0} elements.",
                                  MaximumDictionaryLength),
                    "dictionaryArray");
            }

            // The array is kept by reference, so later changes by the caller show through Value.
            // An empty array is accepted.
            m_DictionaryArray = dictionaryArray;
        }
    }
}
