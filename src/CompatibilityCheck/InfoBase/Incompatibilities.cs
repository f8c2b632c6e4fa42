/*
 * Reads every *.mpk file in an InfoBase folder beside the executing assembly, then in its parent
 * folder, to build the catalogue of product lines and known incompatibility pairs. Each file
 * yields entries from MetaEntry.GetEntries whose XML is streamed node by node. Product line
 * elements collect product versions into a list, while incompatibility pair elements go straight
 * to the inherited Add. The gathered lines are passed to SetProductLines only after all files are
 * read.
 */
using Siemens.Automation.CompatibilityCheck.MetaAccess;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Siemens.Automation.CompatibilityCheck.InfoBase;

/// <summary>
/// Contains information about incompatibilities between products.
/// Incompatibilities can be of known products or of unknown products.
/// </summary>
public abstract class Incompatibilities : IncompatibilitiesBase
{
    /// <summary>
    /// messageIdAttributeName names the pair attribute that is read as the resource id of the
    /// pair's display message.
    /// </summary>
    internal Incompatibilities(CultureInfo cultureInfo, string messageIdAttributeName)
        : base(cultureInfo)
    {
        var productLines = new ProductLines();
        foreach (var file in GetInfoBaseFiles())
        {
            foreach (var entry in MetaEntry.GetEntries(file))
            {
                using (entry)
                using (var xmlReader = entry.GetXml())
                {
                    ProductInfoList current = null;
                    while (xmlReader.Read())
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // Names are lowered before matching, so element names are
                                // recognised in any letter case.
                                switch (xmlReader.LocalName.ToLowerInvariant())
                                {
                                    case "productline":
                                        // XmlReader reports no end element for an empty element,
                                        // so an empty product line starts no list and is never
                                        // added.
                                        if (!xmlReader.IsEmptyElement)
                                        {
                                            current = new ProductInfoList();
                                        }
                                        break;
                                    case "productversion":
                                        // Product versions outside an open product line are
                                        // ignored.
                                        if (current != null)
                                        {
                                            var productInfo = new ProductInfo(xmlReader);
                                            current.Add(productInfo);
                                        }
                                        break;
                                    case "incompatibilitypair":
                                        // Enum.Parse throws if result is missing or names no
                                        // Reaction member. For a repeated pair, Add keeps the
                                        // lower reaction, and the earlier one on a tie.
                                        var incompatibility = new Incompatibility((Reaction)Enum.Parse(
                                            typeof(Reaction), xmlReader.GetAttribute("result")),
                                            GetValueFromResourceOrEmpty(xmlReader.GetAttribute(messageIdAttributeName)),
                                            xmlReader.GetAttribute("id1"),
                                            xmlReader.GetAttribute("id2"));
                                        Add(incompatibility);
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                var name = xmlReader.LocalName.ToLowerInvariant();
                                // Closing a product line stores its list and clears current, so
                                // later versions are not attached to it.
                                if (name == "productline")
                                {
                                    productLines.Add(current);
                                    current = null;
                                }
                                break;
                        }
                    }
                }
            }
        }
        SetProductLines(productLines);
    }

    private static IEnumerable<FileInfo> GetInfoBaseFiles()
    {
        // CodeBase is a URI, so it goes through Uri.LocalPath to become a file path.
        var containingFolder = Path.GetDirectoryName(
            new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);

        foreach (var file in GetInfoBaseFiles(containingFolder))
        {
            yield return file;
        }

        // Files beside the assembly are yielded first, then those under the parent folder's
        // InfoBase.
        foreach (var file in GetInfoBaseFiles(Path.GetDirectoryName(containingFolder)))
        {
            yield return file;
        }
    }

    private static IEnumerable<FileInfo> GetInfoBaseFiles(string parentFolder)
    {
        var infoBaseFolder = new DirectoryInfo(Path.Combine(parentFolder, "InfoBase"));
        // A missing InfoBase folder contributes no files rather than throwing.
        if (!infoBaseFolder.Exists) return new FileInfo[0];

        return infoBaseFolder.GetFiles("*.mpk");
    }

    private string GetValueFromResourceOrEmpty(string resourceId)
    {
        // A null or empty id gives an empty message without a resource lookup.
        return string.IsNullOrEmpty(resourceId) ? string.Empty : GetValueFromResource(resourceId);
    }
}
