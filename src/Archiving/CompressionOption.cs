namespace Siemens.Automation.Archiving
{
    /// <summary>
    /// Enumeration of compression options.
    /// </summary>
    public enum CompressionOption
    {
        /// <summary>
        /// No compression is applied, only the files are stored to an archive.
        /// </summary>
        NotCompressed = -1,
        /// <summary>
        /// Compression level used: normal
        /// </summary>
        Normal,
        /// <summary>
        /// Compression level used: maximum
        /// </summary>
        Maximum,
        /// <summary>
        /// Compression level used: fast
        /// </summary>
        Fast,
        /// <summary>
        /// Compression level used: super fast
        /// </summary>
        SuperFast
    }
}
