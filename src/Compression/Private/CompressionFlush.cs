/*
 * Flush values equal to zlib's Z_NO_FLUSH and Z_FINISH constants.
 */
namespace Siemens.Automation.Compression.Private
{
    internal enum CompressionFlush
    {
        NoFlush = 0,
        Finish = 4
    }
}
