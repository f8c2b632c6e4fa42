using System;
using System.IO;

namespace Siemens.Automation.Archiving.Private
{
    /// <summary>
    /// This implementation of StreamFunctions closes the underlying stream when the instance is freed.
    /// </summary>
    internal class StreamFunctionsClosingStream : StreamFunctions
    {
        /// <summary>
        /// The underlying stream, disposed on <see cref="Free"/>.
        /// </summary>
        private readonly IDisposable m_Stream;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamFunctionsClosingStream"/> class.
        /// </summary>
        /// <param name="stream">Underlying stream.</param>
        public StreamFunctionsClosingStream(Stream stream):base(stream)
        {
            m_Stream = stream;
        }

        /// <summary>
        /// <see cref="StreamFunctions.Free ()" />
        /// </summary>
        public override void Free()
        {
            // The stream is disposed before the handle is freed; both steps run on every Free
            // call.
            m_Stream.Dispose();
            base.Free();
        }
    }
}
