/*
 * Checks that ZlibDeflateStream decompresses data from Layout.Zlib, whose header sets FDICT and
 * stores the preset dictionary's Adler-32. The text is written once and read back with and without
 * that dictionary.
 */
using System.IO;
using System.Linq;
using System.Text;
using Siemens.Automation.Compression;
using Xunit;

namespace Siemens.Automation.CompatibilityCheck.Tests
{
    /// <summary>
    /// Decompressing a zlib stream.
    /// </summary>
    public class ZlibDeflateStreamTests
    {
        // Longer than several of the codec's 32 KiB buffers.
        static readonly string Text = string.Concat(Enumerable.Range(0, 20000).Select(i => "<line n='" + i + "'/>\r\n"));

        /// <summary>
        /// The stream is read through a StreamReader, which decodes it with its default UTF-8.
        /// </summary>
        static string Read(ZlibDeflateDictionary dictionary)
        {
            byte[] compressed = Layout.Zlib(Encoding.UTF8.GetBytes(Text), Layout.Dictionary);
            using (var stream = new ZlibDeflateStream(new MemoryStream(compressed), dictionary))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        [Fact]
        public void Read_ReturnsTheWholeDataWithThePresetDictionary()
        {
            // With the matching dictionary, the whole text comes back unchanged.
            Assert.Equal(Text, Read(new ZlibDeflateDictionary(Layout.Dictionary)));
        }

        [Fact]
        public void Read_ThrowsInvalidDataExceptionWhenTheNeededDictionaryIsMissing()
        {
            // The header asks for a dictionary, so passing none throws InvalidDataException.
            Assert.Throws<InvalidDataException>(() => Read(null));
        }
    }
}
