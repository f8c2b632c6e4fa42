/*
 * Holds the product lines read from the catalogue and answers lookups by product id. Each lookup
 * scans the lines in list order and stops at the first one that matches, and IsKnown caches its
 * answer per id.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Siemens.Automation.CompatibilityCheck.InfoBase;

/// <summary>
/// Contains the list of product lines (<see cref="ProductInfoList"/>).
/// </summary>
[ComVisible(false)]
public sealed class ProductLines : List<ProductInfoList>
{
    /// <summary>
    /// Cache of IsKnown answers, created on first use. Entries are never removed, so lines added
    /// after an id is checked do not change its answer.
    /// </summary>
    private Dictionary<string, bool> m_KnownProductIds;

    internal bool IsKnown(string productId)
    {
        bool known;
        // The cache holds false answers as well as true ones, so an unknown id is also scanned
        // only once.
        if (m_KnownProductIds != null && m_KnownProductIds.TryGetValue(productId, out known)) return known;

        known = false;
        foreach (var productLine in this)
        {
            if (!productLine.ContainsItemsMatchingToId(productId)) continue;
            known = true;
            break;
        }

        if (m_KnownProductIds == null)
        {
            m_KnownProductIds = new Dictionary<string, bool>();
        }
        m_KnownProductIds.Add(productId, known);
        return known;
    }

    internal ProductInfo GetKnownProductInfo(string productId)
    {
        foreach (var productLine in this)
        {
            var productInfo = productLine.GetItemMatchingToId(productId);
            if (productInfo != null) return productInfo;
        }

        return null;
    }

    internal void LocateProductInfo(string id, out ProductInfoList productLine,
        out ProductInfo productFamilyRepresentative)
    {
        productLine = null;
        // Both outputs stay null when no line matches.
        productFamilyRepresentative = null;
        foreach (var infoList in this)
        {
            productFamilyRepresentative = infoList.GetItemMatchingToId(id);
            if (productFamilyRepresentative != null)
            {
                productLine = infoList;
                return;
            }
        }
    }

    internal ProductInfoList LocateProductLine(string productId)
    {
        foreach (var productLine in this)
        {
            if (productLine.ContainsItemsMatchingToId(productId)) return productLine;
        }

        return null;
    }
}
