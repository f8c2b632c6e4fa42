using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Threading;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// Wrapper class for reading archive files.
	/// </summary>
	internal sealed class ZipReadableStream : ZipStreamBase
		{
		#region Data

		/// <summary>
		/// Kept shared so that it can survive any instance of <see cref="ZipReadableStream" />.
		/// </summary>
		static byte[] s_SharedBuffer;	

		/// <summary>
		/// zlib reads from whichever entry is currently open on the handle.
		/// </summary>
		private static class NativeMethods
			{
			/// <summary>Reads bytes from the zip archive.</summary>
			[DllImport("zlib128-tia.dll", EntryPoint="unzReadCurrentFile", ExactSpelling=true, CallingConvention=CallingConvention.Cdecl)]
			internal static extern int UnzReadCurrentFile(IntPtr handle, byte[] buffer, uint count);
			}
		#endregion Data

		#region Methods

		/// <summary>
		/// Initializes a new instance without a archive being associated to it.
		/// </summary>
		internal ZipReadableStream (IntPtr zipHandle) : base (zipHandle)
			{
			}


		#endregion Methods

		#region implements Stream
		/// <summary>
		/// The stream supports reading.
		/// </summary>
		public override bool CanRead
			{
			get
				{
				// Readable only while the native handle is valid.
				return !IsInvalid; 
				}
			}

		/// <summary>
		/// The stream does not support writing.
		/// </summary>
		public override bool CanWrite
			{
			get
				{
				return false; 
				}
			}

        /// <summary>
        /// Reads count bytes at most.
        /// </summary>
        /// <param name="array">The buffer array.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        public override int Read (byte[] array, int offset, int count)
	        {
            CheckOperationArguments (array, offset, count);

			// Returning early keeps a zero-length request away from the native read and the buffer
			// pool.
			if (count == 0)
				{
				return 0;
				}

			// A private buffer is used because the native call writes from index 0 and cannot take
			// an offset into the caller's array.
			byte[] buffer = RentBuffer (count);
			try
				{
				// Returns the bytes read, 0 at the end of the entry, or a negative zlib or unzip
				// error code.
				int res = NativeMethods.UnzReadCurrentFile (ObjectHandle, buffer, (uint)count);

				if (res > 0) 
					{
					Array.Copy (buffer, 0, array, offset, res);
					}

				// Zero is passed on as end of stream.
				if (res >= 0)
					return res;

				// Codes -1 to -6 are zlib errors; -100 and below are unzip errors.
				switch (res)
					{
					case -1:
						throw new System.IO.IOException ("Unspecified IO error while reading.");

					case -2:
						throw new System.IO.IOException ("Stream error while decompressing.");

					case -3:
						throw new System.IO.InvalidDataException ("Data error while decompressing.");

					case -4:
						throw new System.IO.IOException ("Memory error while decompressing.");

					case -5:
					case -6:
						throw new System.IO.IOException ("Buffer error while decompressing.");

					case -100:
						throw new System.IO.InvalidDataException ("Unexpected end of file list.");

					case -102:
						throw new System.IO.InvalidDataException ("Missing data or invalid data format.");

					case -103:
						throw new System.IO.InvalidDataException ("Invalid zip file format.");

					case -104:
						throw new System.IO.IOException ("Internal error while reading.");

					case -105:
						throw new System.IO.InvalidDataException ("Invalid check sum while reading.");

					default:
						throw new System.IO.IOException ("Unspecified error while reading.");
						}
				}
			finally
				{
				ReturnBuffer (buffer);
				}
            }

        private static byte[] RentBuffer(int minimumSize)
        {
            // Taking the buffer with Exchange means two threads never get the same array; a thread
            // that finds none gets a new one.
            byte[] result = Interlocked.Exchange(ref s_SharedBuffer, null);
            // The shared buffer is used only if it is large enough; otherwise a buffer of exactly
            // the requested size is made.
            return (result == null || result.Length < minimumSize) ? new byte[minimumSize] : result;
        }

        private static void ReturnBuffer(byte[] buffer)
        {
            // The last buffer returned wins, and a larger buffer replaced by a smaller one is
            // dropped.
            Interlocked.Exchange(ref s_SharedBuffer, buffer);
        }

        /// <summary>
		/// This class cannot be written to.
		/// </summary>
		/// <param name="array">The buffer array.</param>
		/// <param name="offset">The offset.</param>
		/// <param name="count">The count.</param>
		public override void Write(byte[] array, int offset, int count)
			{
			throw new System.IO.IOException ("The method Write() cannot be called on a read only stream.");
			}

		#endregion
		}
	}
