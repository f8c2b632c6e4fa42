/*
 * Runs StatementExample under Mono, with the programs in bin and InfoBase and Meta at the layout
 * root. Alpha is installed as a loose file and one other product as a packed .mpk entry. Each test
 * checks the three printed lines: the reaction, the caption and the message.
 */
using Xunit;

namespace Siemens.Automation.CompatibilityCheck.Tests
{
    /// <summary>
    /// The statement for a calling program, started through the example as the README
    /// lays it out.
    /// </summary>
    public class StatementTests
    {
        static string[] RunExample(string installedProductId, string displayName)
        {
            using (var layout = new Layout())
            {
                layout.CopyBuilt("bin", "StatementExample.exe", "Siemens.Automation.CompatibilityCheck.exe", "libzlib128-tia.so");
                // These rules mark the pair as NoStartup, with portalMessageId as the message
                // attribute.
                layout.WriteRules("InfoBase/rules.mpk", "NoStartup", "portalMessageId");
                layout.Write("Meta/ProductVersion/A.xml", Layout.Alpha);
                // The second product's id and name come from the caller, and its display version
                // is always 2.0.
                layout.WriteMpk("Meta/ProductVersion/Other.mpk", "Other.xml", "<productVersion id='" + installedProductId + "'><product displayName='" + displayName + "' displayVersion='2.0' type='Product'/></productVersion>");

                string output;
                Assert.Equal(0, layout.Run("bin/StatementExample.exe", "", out output));
                // The message can span lines, so the tests join everything from index 2 back
                // together.
                return output.Split('\n');
            }
        }

        [Fact]
        public void Statement_NamesTheClashingPairOfInstalledProducts()
        {
            string[] lines = RunExample("B_V2", "Beta");

            // Either NoStartup or DisplayMessage is accepted as the first line.
            Assert.Contains(lines[0], new[] { "NoStartup", "DisplayMessage" });
            Assert.Equal("Incompatible products", lines[1]);
            string message = string.Join("\n", lines, 2, lines.Length - 2);
            Assert.Contains("Alpha 1.0", message);
            Assert.Contains("Beta 2.0", message);
        }

        [Fact]
        public void Statement_NamesAnInstalledProductThatNoProductLineKnows()
        {
            // Z_V2 matches no line, so the statement reports it as an unknown product and leaves
            // Alpha out.
            string[] lines = RunExample("Z_V2", "Zeta");

            Assert.Equal("UnknownProduct", lines[0]);
            Assert.Equal("Unknown products", lines[1]);
            string message = string.Join("\n", lines, 2, lines.Length - 2);
            Assert.Contains("Zeta 2.0", message);
            Assert.DoesNotContain("Alpha", message);
        }
    }
}
