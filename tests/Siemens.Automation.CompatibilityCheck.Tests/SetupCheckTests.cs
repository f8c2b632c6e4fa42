/*
 * Runs the built checker under Mono as the setup would start it. The layout holds the checker and
 * its native zlib library, a rules package, an installed Alpha found through a registry path, and
 * a SetupInfo.xml that adds Beta 2; the test then reads the result that was written back into that
 * file. A second test calls Analyzer.Main in the same process to check the exit codes for bad
 * arguments and malformed XML.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace Siemens.Automation.CompatibilityCheck.Tests
{
    /// <summary>
    /// The setup check, the program's start.
    /// </summary>
    public class SetupCheckTests
    {
        [Fact]
        public void SetupCheck_WritesTheClashOfAnAddedProductIntoTheSetupFile()
        {
            using (var layout = new Layout())
            {
                layout.CopyBuilt("app", "Siemens.Automation.CompatibilityCheck.exe", "libzlib128-tia.so");
                // These rules mark the Alpha/Beta pair as PreventInstallation, with setupMessageId
                // as the message attribute.
                layout.WriteRules("app/InfoBase/rules.mpk", "PreventInstallation", "setupMessageId");
                // Installed products live under install/Meta/ProductVersion, and the registry
                // value Path set below points there.
                layout.Write("install/Meta/ProductVersion/A.xml", Layout.Alpha);
                // B_V2 matches B_V([0-9]), so the message is expected to name Beta 2.0.
                string setupInfo = layout.Write("SetupInfo.xml", "<SetupInfo language='en'><AddedProducts><ProductVersion id='B_V2'/></AddedProducts></SetupInfo>");

                // Mono's registry, pointed at the layout; the started program inherits the setting.
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(layout.Root, "registry"));
                // Reads the private key name by reflection, so the test writes the same key that
                // the program reads; renaming that field breaks this line.
                var keyName = (string)typeof(InstalledProducts).GetField("s_ProductRegistryKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                using (var key = Registry.LocalMachine.CreateSubKey(keyName))
                    key.SetValue("Path", Path.Combine(layout.Root, "install"));

                string output;
                // The relative -file path works because Run starts the program in Root.
                Assert.Equal(0, layout.Run("app/Siemens.Automation.CompatibilityCheck.exe", "-caller=Setup -file=SetupInfo.xml", out output));

                var document = new XmlDocument();
                document.Load(setupInfo);
                var issues = (XmlElement)document.SelectSingleNode("/SetupInfo/Compatibility/IssuesAddedRemovedProductsOnly");
                // A PreventInstallation rule appears in the file as ExitInstallation.
                Assert.Equal("ExitInstallation", issues.GetAttribute("result"));
                string message = issues.SelectSingleNode("DisplayMessage").InnerText;
                Assert.Contains("Alpha 1.0", message);
                Assert.Contains("Beta 2.0", message);
            }
        }

        [Fact]
        public void Main_ReturnsMinusOneForBadArgumentsAndMinusTwoForMalformedXml()
        {
            using (var layout = new Layout())
            {
                string malformed = layout.Write("SetupInfo.xml", "<SetupInfo><AddedProducts></SetupInfo>");

                // A -caller with no -file gives -1; lowercase "setup" is accepted as the caller.
                Assert.Equal(-1, Analyzer.Main(new[] { "-caller=setup" }));
                // A portal caller given a file still gives -1.
                Assert.Equal(-1, Analyzer.Main(new[] { "-caller=portal", "-file=" + malformed }));
                // The caller name is matched regardless of case, so the run reaches the XML, which
                // fails to parse and gives -2.
                Assert.Equal(-2, Analyzer.Main(new[] { "-caller=SETUP", "-file=" + malformed }));
            }
        }
    }
}
