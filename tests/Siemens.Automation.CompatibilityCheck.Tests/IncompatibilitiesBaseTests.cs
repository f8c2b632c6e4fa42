/*
 * Checks which rule IncompatibilitiesBase.Incompatibility picks for a pair of products. Each test
 * builds a small Rules subclass from Incompatibility values and one product line, asks for a pair
 * through Between, and checks the reaction and the ids and names the result carries. The cases
 * cover the most specific pair in either order, the worst reaction among equally specific pairs,
 * results that stay unchanged by later calls, and a product that no line knows.
 */
using System.Collections.Generic;
using System.Globalization;
using Siemens.Automation.CompatibilityCheck.InfoBase;
using Xunit;

namespace Siemens.Automation.CompatibilityCheck.Tests
{
    /// <summary>
    /// Which rule a pair of products falls under.
    /// </summary>
    public class IncompatibilitiesBaseTests
    {
        /// <summary>
        /// A minimal concrete base that uses the invariant culture, so the results do not depend on
        /// the machine's language.
        /// </summary>
        sealed class Rules : IncompatibilitiesBase
        {
            internal Rules(params Incompatibility[] incompatibilities)
                : base(CultureInfo.InvariantCulture)
            {
                // Adds the rules in the given order; the repeated-pair test relies on this to show
                // that the outcome does not follow that order.
                foreach (var incompatibility in incompatibilities)
                    Add(incompatibility);
                // A and B are the only line entries, so the last test expects a product such as Z,
                // which no entry matches, to count as unknown.
                SetProductLines(new ProductLines { new ProductInfoList { new ProductInfo("A", "Alpha", null), new ProductInfo("B", "Beta", null) } });
            }

            /// <summary>
            /// An empty map, so no reaction has a caption id; these tests read only reactions, ids
            /// and display names.
            /// </summary>
            protected override Dictionary<Reaction, string> MessageCaptionResourceIds
            {
                get { return new Dictionary<Reaction, string>(); }
            }

            protected override string UnknownProductMessageResourceId
            {
                get { return "SetupUnknownProduct"; }
            }
        }

        /// <summary>
        /// The reaction comes first in the Incompatibility constructor and the two ids last.
        /// </summary>
        static Incompatibility Rule(string id1, string id2, Reaction reaction)
        {
            return new Incompatibility(reaction, string.Empty, id1, id2);
        }

        /// <summary>
        /// The products carry only ids and no display texts, so any name in the result comes from
        /// the lines or, failing that, from the id itself (see the CX check).
        /// </summary>
        static Incompatibility Between(Rules rules, string id1, string id2)
        {
            return rules.Incompatibility(new ProductInfo(id1, null, null), new ProductInfo(id2, null, null));
        }

        [Fact]
        public void Incompatibility_TakesTheMostSpecificPairInEitherOrder()
        {
            // A/B is the wide rule and AB/BC the narrower one; both fit ABX and BCY.
            var rules = new Rules(Rule("A", "B", Reaction.PreventInstallation), Rule("AB", "BC", Reaction.NoStartup));

            // The narrower pair wins, whichever product is passed first.
            Assert.Equal(Reaction.NoStartup, Between(rules, "ABX", "BCY").Reaction);
            Assert.Equal(Reaction.NoStartup, Between(rules, "BCY", "ABX").Reaction);
            // BX does not fit BC, so only the wide rule applies.
            Assert.Equal(Reaction.PreventInstallation, Between(rules, "ABX", "BX").Reaction);

            // The wider rule written the other way round.
            var reversed = new Rules(Rule("B", "A", Reaction.PreventInstallation), Rule("AB", "BC", Reaction.NoStartup));
            // Writing the wide rule as B/A still does not let it beat the narrower pair.
            Assert.Equal(Reaction.NoStartup, Between(reversed, "ABX", "BCY").Reaction);
        }

        [Fact]
        public void Incompatibility_CarriesThePairOfEachCallAndLeavesEarlierResultsAsTheyWere()
        {
            var rules = new Rules(Rule("A", "C", Reaction.NoStartup));

            // No line knows CX and it has no display texts, so its id names it.
            var first = Between(rules, "AX", "CX");
            Assert.Equal("CX", first.ProductDisplayName2);

            // A second call with other ids must not change the first result, so each call returns
            // its own pair.
            Between(rules, "AY", "CY");
            Assert.Equal("AX", first.ProductId1);
            Assert.Equal("CX", first.ProductId2);
        }

        [Fact]
        public void Incompatibility_TakesTheWorstReactionAmongEquallySpecificPairs()
        {
            // Crossing pairs: neither is more specific than the other.
            var crossing = new Rules(Rule("ABC", "B", Reaction.NoStartup), Rule("AB", "BC", Reaction.PreventInstallation));
            // ABC/B is narrower on the first id and AB/BC is narrower on the second, so neither
            // wins on specificity; PreventInstallation is expected as the worse reaction.
            Assert.Equal(Reaction.PreventInstallation, Between(crossing, "ABCX", "BCX").Reaction);

            // The same pair twice: the worse rule stays, whichever comes first.
            var repeated = new Rules(Rule("A", "B", Reaction.NoStartup), Rule("B", "A", Reaction.PreventInstallation), Rule("A", "B", Reaction.NoStartup));
            // Equal pairs written in both orders still keep PreventInstallation, even though a
            // NoStartup rule is added both before and after it.
            Assert.Equal(Reaction.PreventInstallation, Between(repeated, "AX", "BX").Reaction);
        }

        [Fact]
        public void Incompatibility_ReportsAProductThatNoLineKnowsFirst()
        {
            var rules = new Rules();

            // Z is reported as ProductId1 even though it was passed second, and ProductId2 stays
            // null.
            var unknown = Between(rules, "A", "Z");
            Assert.Equal(Reaction.UnknownProduct, unknown.Reaction);
            Assert.Equal("Z", unknown.ProductId1);
            Assert.Null(unknown.ProductId2);
            // Two known products with no rule between them give null.
            Assert.Null(Between(rules, "A", "B"));
        }
    }
}
