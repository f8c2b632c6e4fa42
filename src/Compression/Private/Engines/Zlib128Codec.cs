/*
 * Performs compression and decompression through a native zlib library, working on a z_stream
 * structure allocated in unmanaged memory. The base Codec decides when to start, run and end each
 * operation and owns the pinned input and output buffers; this class passes each step to the
 * native function of the same role and returns zlib's integer status. The native structure is
 * allocated in the constructor and freed once in Dispose, either explicitly or from the finalizer.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
namespace Siemens.Automation.Compression.Private.Engines
{
    internal class Zlib128Codec : Codec
	{
        // ReSharper disable InconsistentNaming
        private static readonly object s_LockObject = new object();
        // ReSharper restore InconsistentNaming
        private const string s_AssemblyName = "zlib128-tia.dll";

		/// <summary>
		/// Pointer to the native stream state; it becomes IntPtr.Zero once Dispose has freed it.
		/// </summary>
		private IntPtr m_UnmanagedStream;

		public Zlib128Codec(Stream stream, bool leaveOpen)
			: base(stream, leaveOpen)
		{
			m_UnmanagedStream = NativeMethods.AllocateZStream();
			if (m_UnmanagedStream == IntPtr.Zero)
			{
				// Construction fails here rather than passing a null state to the native calls.
				throw new Win32Exception("Unable to allocate memory for ZLIB compression/decompression");
			}
		}

		/// <summary>
		/// The version string and structure size let the native init check that it was built
		/// against a matching zlib. A result of 0 is zlib's Z_OK.
		/// </summary>
		protected internal override bool StartCompression(CompressionLevel compressionLevel)
		{
			IntPtr version = NativeMethods.ZlibVersion();
			var structureSize = (int)NativeMethods.ZStreamSize();
			lock (s_LockObject)
			{
                // The lock is static, so deflateInit calls are serialized across all instances.
                return NativeMethods.DeflateInit(m_UnmanagedStream, (int)compressionLevel, version, structureSize) == 0;
			}
		}

		protected internal override int SetDictionaryForCompression(ZlibDeflateDictionary dictionary)
		{
			// Under zlib's rules the dictionary must be set after deflateInit and before the first
			// deflate call.
			return NativeMethods.DeflateSetDictionary(m_UnmanagedStream, (byte[])dictionary.Value, (uint)dictionary.Length);
		}

		protected internal override int Compress(CompressionFlush flush)
		{
			return NativeMethods.Deflate(m_UnmanagedStream, (int)flush);
		}

		protected internal override int EndCompression()
		{
			// Flushes through the base class before deflateEnd releases the native deflate state.
			FlushCompression();
			return NativeMethods.DeflateEnd(m_UnmanagedStream);
		}

		protected internal override bool StartDecompression()
		{
			return NativeMethods.InflateInit(m_UnmanagedStream, NativeMethods.ZlibVersion(), (int)NativeMethods.ZStreamSize()) == 0;
		}

		protected internal override int SetDictionaryForDecompression(ZlibDeflateDictionary dictionary)
		{
			// zlib accepts this only after inflate has reported that it needs a dictionary.
			return NativeMethods.InflateSetDictionary(m_UnmanagedStream, (byte[])dictionary.Value, (uint)dictionary.Length);
		}

		protected internal override int Decompress(CompressionFlush flush)
		{
			return NativeMethods.Inflate(m_UnmanagedStream, (int)flush);
		}

		protected internal override int EndDecompression()
		{
			return NativeMethods.InflateEnd(m_UnmanagedStream);
		}

		/// <summary>
		/// These four read the stream's counters: bytes still unread in the input buffer, free
		/// space left in the output buffer, and running totals consumed and produced.
		/// </summary>
		protected internal override uint AvailableInput()
		{
			return NativeMethods.AvailableInput(m_UnmanagedStream);
		}

		protected internal override uint AvailableOutput()
		{
			return NativeMethods.AvailableOutput(m_UnmanagedStream);
		}

		protected internal override uint TotalInput()
		{
			return NativeMethods.TotalInput(m_UnmanagedStream);
		}

		protected internal override uint TotalOutput()
		{
			return NativeMethods.TotalOutput(m_UnmanagedStream);
		}

		/// <summary>
		/// LinkDemand requires the immediate caller to hold unmanaged-code permission.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected internal override void ResetOutputBuffer()
		{
			// The native side may write up to BufferSize bytes at this address, so the buffer pinned
			// by OutputHandle must be at least that large.
			NativeMethods.ResetOutputBuffer(m_UnmanagedStream, BufferSize, OutputHandle.AddrOfPinnedObject());
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void ResetInputBuffer(int length)
		{
			// Points the native stream at the pinned input buffer, with length giving how many
			// bytes of it hold data.
			NativeMethods.ResetInputBuffer(m_UnmanagedStream, (uint)length, InputHandle.AddrOfPinnedObject());
		}

		~Zlib128Codec()
		{
			Dispose(false);
		}

		/// <summary>
		/// Runs on both the disposing and the finalizer path because the native memory is never
		/// released by the garbage collector. Zeroing the pointer makes a second call skip the
		/// free.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (m_UnmanagedStream != IntPtr.Zero)
			{
				NativeMethods.FreeMemory(m_UnmanagedStream);
				m_UnmanagedStream = IntPtr.Zero;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each EntryPoint must match the library's export name exactly, and each calling
		/// convention must match the native declaration; AllocateZStream alone is declared StdCall.
		/// </summary>
		private static class NativeMethods
		{
            [DllImport(s_AssemblyName, EntryPoint = "deflateInit_", CallingConvention = CallingConvention.Cdecl)]
			internal static extern int DeflateInit(IntPtr sz, int level, IntPtr vs, int size);

            [DllImport(s_AssemblyName, EntryPoint = "deflateSetDictionary", CallingConvention = CallingConvention.Cdecl)]
			internal static extern int DeflateSetDictionary(IntPtr sz, byte[] dictionary, uint size);

            [DllImport(s_AssemblyName, EntryPoint = "deflate", CallingConvention = CallingConvention.Cdecl)]
			internal static extern int Deflate(IntPtr sz, int flush);

            [DllImport(s_AssemblyName, EntryPoint = "deflateEnd", CallingConvention = CallingConvention.Cdecl)]
			internal static extern int DeflateEnd(IntPtr sz);

            [DllImport(s_AssemblyName, EntryPoint = "inflate", CallingConvention = CallingConvention.Cdecl)]
			internal static extern int Inflate(IntPtr sz, int flush);

            [DllImport(s_AssemblyName, EntryPoint = "inflateEnd", CallingConvention = CallingConvention.Cdecl)]
			internal static extern int InflateEnd(IntPtr sz);

            [DllImport(s_AssemblyName, EntryPoint = "inflateInit_", CallingConvention = CallingConvention.Cdecl)]
			internal static extern int InflateInit(IntPtr sz, IntPtr vs, int size);

            [DllImport(s_AssemblyName, EntryPoint = "inflateSetDictionary", CallingConvention = CallingConvention.Cdecl)]
			internal static extern int InflateSetDictionary(IntPtr sz, byte[] dictionary, uint size);

            [DllImport(s_AssemblyName, EntryPoint = "zlibVersion", CallingConvention = CallingConvention.Cdecl)]
			internal static extern IntPtr ZlibVersion();

            [DllImport(s_AssemblyName, EntryPoint = "allocZStream", CallingConvention = CallingConvention.StdCall)]
			internal static extern IntPtr AllocateZStream();

            [DllImport(s_AssemblyName, EntryPoint = "zStreamSize", CallingConvention = CallingConvention.Cdecl)]
			internal static extern uint ZStreamSize();

            [DllImport(s_AssemblyName, EntryPoint = "freeMemory", CallingConvention = CallingConvention.Cdecl)]
			internal static extern void FreeMemory(IntPtr ptr);

            [DllImport(s_AssemblyName, EntryPoint = "availIn", CallingConvention = CallingConvention.Cdecl)]
			internal static extern uint AvailableInput(IntPtr zs);

            [DllImport(s_AssemblyName, EntryPoint = "availOut", CallingConvention = CallingConvention.Cdecl)]
			internal static extern uint AvailableOutput(IntPtr zs);

            [DllImport(s_AssemblyName, EntryPoint = "totalIn", CallingConvention = CallingConvention.Cdecl)]
			internal static extern uint TotalInput(IntPtr zs);

            [DllImport(s_AssemblyName, EntryPoint = "totalOut", CallingConvention = CallingConvention.Cdecl)]
			internal static extern uint TotalOutput(IntPtr zs);

            [DllImport(s_AssemblyName, EntryPoint = "resetOutputBuffer", CallingConvention = CallingConvention.Cdecl)]
			internal static extern void ResetOutputBuffer(IntPtr zs, uint length, IntPtr outputBuffer);

            [DllImport(s_AssemblyName, EntryPoint = "resetInputBuffer", CallingConvention = CallingConvention.Cdecl)]
			internal static extern void ResetInputBuffer(IntPtr zs, uint length, IntPtr inputBuffer);
		}
	}
}
