using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
	/// <summary>
	/// Forward-only stream. Once invalidated, Position, Flush and argument checks throw
	/// InvalidOperationException.
	/// </summary>
	internal abstract class ZipStreamBase : Stream
	{
		/// <summary>
		/// Readonly and set to 0, so Position always reports 0.
		/// </summary>
		private readonly long m_Position;
		private readonly IntPtr m_ZipHandle;	// The pointer to the file within archive
		private bool m_Invalid;


		protected ZipStreamBase(IntPtr zipHandle)
		{
			m_ZipHandle = zipHandle;
			m_Position = 0;
			m_Invalid = false;
		}


		public override bool CanSeek
		{
			get
			{
				return false;
			}
		}

		public override long Length
		{
			get
			{
				throw new NotSupportedException("The property Length is not supported.");
			}
		}

		public override long Position
		{
			get
			{
				ThrowIfInvalid();
				return m_Position;
			}

			set
			{
				throw new NotSupportedException("The property Position cannot be set.");
			}
		}

		public override void Flush()
		{
			ThrowIfInvalid();
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException("The method Seek() is not supported.");
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException("The method SetLength() is not supported.");
		}


		protected bool IsInvalid
		{
			get
			{
				return m_Invalid;
			}
		}

		/// <summary>
		/// Invalidates the stream. 
		/// Subsequent reading from the stream causes an exception to be thrown.
		/// </summary>
		protected internal void Invalidate()
		{
			// One-way. Nothing resets the flag once it is set.
			m_Invalid = true;
		}

		/// <summary>
		/// Checks if the arguments to Read/Write methods are valid.
		/// </summary>
		/// <param name="array">See Stream.Read/Write method.</param>
		/// <param name="offset">See Stream.Read/Write method.</param>
		/// <param name="count">See Stream.Read/Write method.</param>
		/// <exception cref="ArgumentException">One of the arguments is not valid.</exception>
		protected void CheckOperationArguments(byte[] array, int offset, int count)
		{
			// Invalidation is checked first, so an invalidated stream reports
			// InvalidOperationException even when the arguments are also bad.
			ThrowIfInvalid();

			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (offset < 0)
			{
				throw new ArgumentOutOfRangeException("offset", "Offset should be not less than 0.");
			}
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count", "Count should be not less than 0.");
			}
			// offset must lie inside the array even when count is 0, so an array of length 10 with
			// offset 10 throws.
			if (array.Length <= offset)
			{
				throw new ArgumentException("The offset is greater or equal to the length", "offset");
			}
			// With length 10 and offset 4, a count of 6 passes and a count of 7 throws.
			if (array.Length < offset + count)
			{
				throw new ArgumentException(string.Format("There are less than {0} bytes till the end of stream.", count), "count");
			}
		}

		protected IntPtr ObjectHandle
		{
			get
			{
				return m_ZipHandle;
			}
		}
		

		private void ThrowIfInvalid()
		{
			if (m_Invalid)
			{
				throw new InvalidOperationException("ZipStream is invalidated, because current cursor position is outside of the file.");
			}			
		}
	}
}
