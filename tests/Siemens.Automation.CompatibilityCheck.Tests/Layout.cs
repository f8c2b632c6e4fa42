using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Siemens.Automation.CompatibilityCheck.Tests
{
    /// <summary>
    /// A temp folder holding what a run reads: rule and metadata files, packages and the built
    /// programs.
    /// </summary>
    sealed class Layout : IDisposable
    {
        /// <summary>
        /// The preset dictionary of the .mpk entries.
        /// </summary>
        internal static readonly byte[] Dictionary = Encoding.GetEncoding(1252).GetBytes("<./>\r\n");

        /// <summary>
        /// The installed product Alpha 1.0.
        /// </summary>
        internal const string Alpha = "<productVersion id='A_V1'><product displayName='Alpha' displayVersion='1.0' type='Product'/></productVersion>";

        internal readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        internal string FilePath(string relativePath)
        {
            string path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        internal string Write(string relativePath, string text)
        {
            string path = FilePath(relativePath);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// A zip archive whose entries are zlib streams compressed with the preset dictionary; each
        /// call adds an entry.
        /// </summary>
        internal void WriteMpk(string relativePath, string entryName, string xml)
        {
            using (var zip = new ZipArchive(File.Open(FilePath(relativePath), FileMode.OpenOrCreate), ZipArchiveMode.Update))
            using (var entry = zip.CreateEntry(entryName).Open())
            {
                byte[] data = Zlib(Encoding.UTF8.GetBytes(xml), Dictionary);
                entry.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Rules that know Alpha (A_V1) and Beta (B_V1, B_V2, ...) and put the pair under the given
        /// reaction and message attribute.
        /// </summary>
        internal void WriteRules(string relativePath, string result, string messageIdAttribute)
        {
            WriteMpk(relativePath, "rules.xml", @"<infoBase>
  <productLine><productVersion id='A_V1' displayName='Alpha' displayVersion='1.0'/></productLine>
  <productLine><productVersion id='B_V([0-9])' displayName='Beta' displayVersion='$1.0'/></productLine>
  <incompatibilityPair id1='A_' id2='B_' result='" + result + "' " + messageIdAttribute + @"='IncompatibleProducts'/>
</infoBase>");
        }

        /// <summary>
        /// Copies a program built beside the tests into the given folder.
        /// </summary>
        internal void CopyBuilt(string folder, params string[] fileNames)
        {
            foreach (string fileName in fileNames)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName), FilePath(Path.Combine(folder, fileName)));
        }

        /// <summary>
        /// Starts a program under Mono as a user would and returns its exit code and output.
        /// </summary>
        internal int Run(string exe, string arguments, out string output)
        {
            var startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(Root, exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Root
            };
            using (var process = Process.Start(startInfo))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// A zlib stream with the FDICT flag and the dictionary's Adler-32; the raw deflate data
        /// itself makes no use of the dictionary.
        /// </summary>
        internal static byte[] Zlib(byte[] data, byte[] dictionary)
        {
            var output = new MemoryStream();
            output.WriteByte(0x78);
            output.WriteByte(0x20);
            WriteBigEndian(output, Adler32(dictionary));
            using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                deflate.Write(data, 0, data.Length);
            WriteBigEndian(output, Adler32(data));
            return output.ToArray();
        }

        static uint Adler32(byte[] bytes)
        {
            uint a = 1, b = 0;
            foreach (byte value in bytes)
            {
                a = (a + value) % 65521;
                b = (b + a) % 65521;
            }
            return b << 16 | a;
        }

        static void WriteBigEndian(Stream stream, uint value)
        {
            for (int shift = 24; shift >= 0; shift -= 8)
                stream.WriteByte((byte)(value >> shift));
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
