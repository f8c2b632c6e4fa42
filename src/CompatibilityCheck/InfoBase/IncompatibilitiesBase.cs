using System.Collections.Generic;
using System.Globalization;

namespace Siemens.Automation.CompatibilityCheck.InfoBase;

/// <summary>
/// Contains information about incompatibilities between products.
/// Incompatibilities can be known incompatibilities or incompatibilities of unknown products.
/// </summary>
public abstract class IncompatibilitiesBase : IncompatibilityResources, IIncompatibilities
{
    /// <summary>
    /// Maps an id prefix to its partner id prefixes and their rules. Add stores each rule under
    /// both orders, so a lookup finds it whichever product is passed first.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, Incompatibility>> m_PreparedIncompatibilities;
    private ProductLines m_ProductLines;

    internal IncompatibilitiesBase(CultureInfo cultureInfo)
        : this(cultureInfo, new Dictionary<string, Dictionary<string, Incompatibility>>())
    { }

    private IncompatibilitiesBase(CultureInfo cultureInfo,
        Dictionary<string, Dictionary<string, Incompatibility>> preparedIncompatibilities)
        : base(cultureInfo)
    {
        m_PreparedIncompatibilities = preparedIncompatibilities;
    }

    /// <inheritdoc/>
    public Incompatibility Incompatibility(ProductInfo product1, ProductInfo product2)
    {
        // A null product gives no result, not an unknown-product report.
        if (product1 == null) return null;
        if (product2 == null) return null;

        var incompatibility = SelectSingleIncompatibility(product1.Id, product2.Id);
        if (incompatibility != null)
        {
            // The rule is a copy made for this call, so these assignments leave the stored rule
            // and earlier results as they are.
            incompatibility.ProductInfo1 = ImportInfoBaseDisplayOptions(product1);
            incompatibility.ProductInfo2 = ImportInfoBaseDisplayOptions(product2);
            return incompatibility;
        }

        // Reached only when no rule matches. ProductLines must have been set by then, since it is
        // read here.
        const Reaction reaction = Reaction.UnknownProduct;

        var unknown1 = !ProductLines.IsKnown(product1.Id);
        var unknown2 = !ProductLines.IsKnown(product2.Id);

        if (!unknown1 && !unknown2) return null;

        var message = UnknownProductDisplayMessage();
        // The unknown product always ends up first; the second stays set only when both are
        // unknown. Example: product1 known, product2 unknown gives (product2, null).
        if (!unknown1)
        {
            product1 = product2;
            product2 = null;
        }
        else if (!unknown2)
        {
            product2 = null;
        }

        return new Incompatibility(reaction, message, product1, product2);
    }

    /// <summary>
    /// Adds a known incompatibility (if the incompatibility is not null).
    /// If there is already an incompatibility of this pair of products with a greater reaction,
    /// then nothing changes; otherwise, the incompatibility will be updated/added.
    /// </summary>
    /// <param name="incompatibility">incompatibility to add/update</param>
    protected internal void Add(Incompatibility incompatibility)
    {
        if (incompatibility is null) return;

        // A missing id is a null key, which Dictionary rejects with ArgumentNullException.
        var id1 = incompatibility.ProductId1;
        var id2 = incompatibility.ProductId2;

        Dictionary<string, Incompatibility> dictionary1;
        if (m_PreparedIncompatibilities.ContainsKey(id1))
        {
            dictionary1 = m_PreparedIncompatibilities[id1];
        }
        else
        {
            dictionary1 = new Dictionary<string, Incompatibility>();
            m_PreparedIncompatibilities[id1] = dictionary1;
        }

        // Creates the reverse map so the second write below has a target.
        if (!m_PreparedIncompatibilities.ContainsKey(id2))
        {
            m_PreparedIncompatibilities[id2] = new Dictionary<string, Incompatibility>();
        }

        // An existing rule with a Reaction less than or equal to the new one is kept, so the
        // lowest value wins and, on a tie, the first one added stays.
        if (dictionary1.ContainsKey(id2) && incompatibility.Reaction >= dictionary1[id2].Reaction) return;

        // Both directions share one object; when id1 equals id2 both writes hit the same entry.
        m_PreparedIncompatibilities[id1][id2] = incompatibility;
        m_PreparedIncompatibilities[id2][id1] = incompatibility;
    }

    /// <summary>
    /// Initializes the product lines.
    /// </summary>
    /// <param name="productLines">an object that contains the data about product lines.</param>
    protected void SetProductLines(ProductLines productLines)
    {
        m_ProductLines = productLines;
    }

    internal ProductLines ProductLines
    {
        get { return m_ProductLines; }
    }

    /// <summary>
    /// Caller-supplied info wins if it has a display name or version; otherwise the catalogue entry
    /// is used, or the caller's info when no line matches.
    /// </summary>
    private ProductInfo ImportInfoBaseDisplayOptions(ProductInfo productInfo)
    {
        if (!string.IsNullOrEmpty(productInfo.DisplayName) || !string.IsNullOrEmpty(productInfo.DisplayVersion))
            return productInfo;

        return ProductLines.GetKnownProductInfo(productInfo.Id) ?? productInfo;
    }

    /// <summary>
    /// Drops every matching rule that another is more specific than, then returns the lowest
    /// Reaction. Example: for ids ABX and BCY, rule (AB, BC) removes rule (A, B).
    /// </summary>
    private Incompatibility SelectSingleIncompatibility(string id1, string id2)
    {
        var incompatibilities = FilterIncompatibilities(id1, id2);

        switch (incompatibilities.Count)
        {
            case 0:
                return null;
            case 1:
                return incompatibilities[0];
        }

        // Pairwise elimination from the end. Removing j shifts element i down one place, hence
        // i--; removing i ends the inner loop because that element is gone.
        for (var i = incompatibilities.Count - 1; i > 0; i--)
        {
            for (var j = i - 1; j >= 0; j--)
            {
                var comparison = StrictnessComparison(incompatibilities[i], incompatibilities[j]);
                if (comparison == -1)
                {
                    incompatibilities.RemoveAt(j);
                    i--;
                }
                else if (comparison == 1)
                {
                    incompatibilities.RemoveAt(i);
                    break;
                }
            }
        }

        // The survivors are equal or cross each other in specificity; among them the lowest
        // Reaction value wins.
        var incompatibility = incompatibilities[0];
        for (var i = 1; i < incompatibilities.Count; i++)
        {
            var candidate = incompatibilities[i];
            if (candidate.Reaction < incompatibility.Reaction) incompatibility = candidate;
        }

        return incompatibility;
    }

    /// <summary>
    /// -1 when incompatibility1 is at least as specific in both ids and more specific in one, 1 for
    /// the reverse, 0 when equal or crossing. Example: (ABC, B) vs (AB, B) gives -1; (ABC, B) vs
    /// (AB, BC) gives 0.
    /// </summary>
    private static int StrictnessComparison(Incompatibility incompatibility1, Incompatibility incompatibility2)
    {
        var comparison1 = StartsWithComparison(incompatibility1.ProductId1, incompatibility2.ProductId1);
        var comparison2 = StartsWithComparison(incompatibility1.ProductId2, incompatibility2.ProductId2);

        if (comparison1 == -1)
        {
            if (comparison2 == 1) return 0;
            return -1;
        }

        if (comparison1 != 1) return comparison2;

        if (comparison2 == -1) return 0;
        return 1;
    }

    /// <summary>
    /// -1 when string1 extends string2, 1 for the reverse, 0 when equal or unrelated. A null or
    /// empty string ranks least specific.
    /// </summary>
    private static int StartsWithComparison(string string1, string string2)
    {
        if (string1 == string2) return 0;
        if (string.IsNullOrEmpty(string2)) return -1;
        if (string.IsNullOrEmpty(string1)) return 1;
        if (string1.StartsWith(string2)) return -1;
        if (string2.StartsWith(string1)) return 1;
        return 0;
    }

    /// <summary>
    /// Keys act as prefixes: a rule applies when id1 starts with its key and id2 with the partner
    /// key. Every stored key is scanned on each call. Each rule comes back as a copy whose ids are
    /// the keys in this order, so a rule stored as (B, A) is compared as (A, B) for ids AX and BX.
    /// </summary>
    private IList<Incompatibility> FilterIncompatibilities(string id1, string id2)
    {
        var list = new List<Incompatibility>(1);
        foreach (var pair1 in m_PreparedIncompatibilities)
        {
            if (!id1.StartsWith(pair1.Key)) continue;

            foreach (var pair2 in pair1.Value)
            {
                if (!id2.StartsWith(pair2.Key)) continue;

                list.Add(new Incompatibility(pair2.Value.Reaction, pair2.Value.DisplayMessage, pair1.Key, pair2.Key));
            }
        }

        return list;
    }
}
