using System;

namespace Siemens.Automation.Compression.Private
{
    /// <summary>
    /// Mirrors zlib's z_stream. The field order and pointer-sized fields must match the native
    /// struct, because zlib reads and writes it directly.
    /// </summary>
    internal struct ZStream
    {
        public IntPtr NextIn;  // next input byte
        public UInt32 AvailIn;  // number of bytes available at next_in
        public UInt32 TotalIn;  // total nb of input bytes read so far

        public IntPtr NextOut;	// next output byte should be put there
        public UInt32 AvailOut;	// remaining free space at next_out
        public UInt32 TotalOut;	// total nb of bytes output so far

        public IntPtr Msg;      // last error message, NULL if no error
        /// <summary>
        /// Owned by zlib; it must stay unchanged between calls on the same stream.
        /// </summary>
        public IntPtr State;    // not visible by applications

        public IntPtr Zalloc;   //used to allocate the internal state
        public IntPtr Zfree;    //used to free the internal state
        public IntPtr Opaque;   // private data object passed to zalloc and zfree

        public Int32 DataType;   // best guess about the data type: binary or text
        public UInt32 Adler;     // adler32 value of the uncompressed data
        public UInt32 Reserved;  // reserved for future use
    }
}
