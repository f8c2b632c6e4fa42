namespace Siemens.Automation.Compression.Private
{
    /// <summary>
    /// Values match zlib's return codes; ErrorMissingDictionary is never returned by zlib.
    /// </summary>
    internal enum CompressionResult
    {
        NeedDictionary = 2,
        ErrorStream = -2,
        ErrorData = -3,
        ErrorMemory = -4,
        ErrorEndCompression = -5,
        ErrorVersion = -6,
        ErrorMissingDictionary = -100
    }
}
