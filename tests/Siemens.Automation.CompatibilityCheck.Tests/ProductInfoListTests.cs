/*
 * Checks removal and upgrade in ProductInfoList against two lines: Alpha, whose id pattern
 * captures the version digit for the display version "$1.0", and Beta, which has no version. Each
 * test starts from a fresh list of A_V1, B_V1 and Q, and Q is in no line.
 */
using System.Linq;
using Siemens.Automation.CompatibilityCheck.InfoBase;
using Xunit;

namespace Siemens.Automation.CompatibilityCheck.Tests
{
    /// <summary>
    /// Removal and upgrade within a product line, as the setup check applies them.
    /// </summary>
    public class ProductInfoListTests
    {
        /// <summary>
        /// Line entries are patterns; for A_V2, the group ([0-9]) captures 2, so "$1.0" becomes
        /// "2.0".
        /// </summary>
        static readonly ProductLines Lines = new ProductLines
        {
            new ProductInfoList { new ProductInfo("A_V([0-9])", "Alpha", "$1.0") },
            new ProductInfoList { new ProductInfo("B_V[0-9]", "Beta", null) }
        };

        static ProductInfoList Installed()
        {
            return new ProductInfoList { new ProductInfo("A_V1", "Alpha", "1.0"), new ProductInfo("B_V1", "Beta", null), new ProductInfo("Q", "Quux", "1") };
        }

        static string[] Ids(ProductInfoList list)
        {
            return list.Select(product => product.Id).ToArray();
        }

        [Fact]
        public void Remove_TakesTheInstalledVersionOfTheSameLineOrElseOnlyAnEqualProduct()
        {
            var installed = Installed();

            // A_V7 is in Alpha's line and so removes the installed A_V1; Q is in no line and is
            // removed only because an equal product is installed.
            installed.RemoveAll(new ProductInfoList { new ProductInfo("A_V7", null, null), new ProductInfo("Q", null, null) }, Lines);
            Assert.Equal(new[] { "B_V1", "Q" }, Ids(installed));

            // A product equal in id and display texts removes Q.
            installed.Remove(new ProductInfo("Q", "Quux", "1"), Lines);
            Assert.Equal(new[] { "B_V1" }, Ids(installed));
        }

        [Fact]
        public void Upgrade_ReplacesTheVersionOfTheSameLineAndTakesItsDisplayTextsFromTheLine()
        {
            var installed = Installed();

            // A_V2 replaces A_V1 and is appended at the end, while B_V1, which has the same id,
            // keeps its place.
            installed.UpgradeAll(new ProductInfoList { new ProductInfo("A_V2", null, null), new ProductInfo("B_V1", "Other", null) }, Lines);

            Assert.Equal(new[] { "B_V1", "Q", "A_V2" }, Ids(installed));
            // The line's "Beta" is used instead of the passed "Other".
            Assert.Equal("Beta", installed[0].DisplayName);
            // The display version 2.0 is built from the capture 2 of A_V2.
            Assert.Equal("Alpha 2.0", installed[2].FullDisplayName);
        }
    }
}
