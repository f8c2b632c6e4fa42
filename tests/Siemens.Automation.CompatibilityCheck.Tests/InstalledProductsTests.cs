/*
 * Checks which products InstalledProducts reports from a temp Layout whose root holds
 * productVersion XML, either as loose files or as entries of .mpk packages. Each test writes the
 * files and compares the sorted ids read back.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Siemens.Automation.CompatibilityCheck.Tests
{
    /// <summary>
    /// Reading the installed products from Meta/ProductVersion.
    /// </summary>
    public class InstalledProductsTests
    {
        /// <summary>
        /// Sorting keeps the comparison independent of the order of files and entries.
        /// </summary>
        static string[] Read(Layout layout)
        {
            return new InstalledProducts(new DirectoryInfo(layout.Root)).Select(product => product.Id).OrderBy(id => id).ToArray();
        }

        /// <summary>
        /// The text in the "more" argument goes inside productVersion, after the product element.
        /// </summary>
        static string Product(string id, string type = "Product", string more = "")
        {
            return "<productVersion id='" + id + "'><product displayName='" + id + "' type='" + type + "'/>" + more + "</productVersion>";
        }

        [Fact]
        public void InstalledProducts_DropsUpdatedAndContainedProductsAndSupportPackages()
        {
            using (var layout = new Layout())
            {
                layout.Write("Old.xml", Product("OLD_1"));
                // The ref pattern OLD_[0-9] matches OLD_1, so only NEW_2 remains of the two.
                layout.Write("New.xml", Product("NEW_2", more: "<updatesProduct ref='OLD_[0-9]'/>"));
                // PART is listed inside SUITE, so it is dropped and only SUITE stays.
                layout.Write("Suite.xml", Product("SUITE", more: "<containedProducts><productVersion ref='PART'/></containedProducts>"));
                layout.Write("Part.xml", Product("PART"));
                // A SupportPackage type is left out of the result.
                layout.Write("Sp.xml", Product("SP", "SupportPackage"));

                Assert.Equal(new[] { "NEW_2", "SUITE" }, Read(layout));
            }
        }

        [Fact]
        public void InstalledProducts_ReadsPackageEntriesUnlessALooseFileHasTheSameName()
        {
            using (var layout = new Layout())
            {
                layout.Write("P.xml", Product("LOOSE"));
                // The packed P.xml has the same entry name as the loose P.xml, so only LOOSE is
                // expected.
                layout.WriteMpk("A.mpk", "P.xml", Product("PACKED"));
                // Each WriteMpk call adds an entry to B.mpk, so all three of its entries are read.
                layout.WriteMpk("B.mpk", "Q.xml", Product("Q"));
                layout.WriteMpk("B.mpk", "R.xml", Product("R"));
                layout.WriteMpk("B.mpk", "S.xml", Product("S"));

                Assert.Equal(new[] { "LOOSE", "Q", "R", "S" }, Read(layout));
            }
        }
    }
}
