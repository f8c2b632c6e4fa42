namespace Siemens.Automation.Compression
{
    /// <summary>
    /// Enumeration of compression levels
    /// </summary>
    public enum CompressionLevel
    {
        /// <summary>
        /// No compression is applied
        /// </summary>
        NoCompression = 0,
        /// <summary>
        /// Optimization for speed during compression
        /// </summary>
        TimeOptimized = 1,
        /// <summary>
        /// Balanced mode (speed and compression ratio)
        /// </summary>
        TimeSizeBalanced = 5,
        /// <summary>
        /// Optimization for compression ratio
        /// </summary>
        SizeOptimized = 9
    }
}
