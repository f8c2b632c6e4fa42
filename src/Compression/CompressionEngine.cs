namespace Siemens.Automation.Compression
{
    /// <summary>
    /// Compression algorithms implemented in this framework.
    /// </summary>
    public enum CompressionEngine
    {
        /// <summary>
        /// Zlib 1.2.8
        /// </summary>
        Zlib128
    }
}
