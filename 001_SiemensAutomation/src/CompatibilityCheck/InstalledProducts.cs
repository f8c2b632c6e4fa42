/*
 * Builds the list of installed products from product-version XML in one metadata directory, read
 * both as loose .xml files and as entries inside .mpk packs. The parameterless constructor reads
 * the install path from the registry. The string constructor turns that path into the
 * Meta\ProductVersion directory, and the DirectoryInfo constructor does the reading; a missing
 * path leaves the list empty. ReadInstalledInfoXml adds products to this list and gathers
 * referenced ids into a side list, which goes to RemoveAllMatches once all files are read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Win32;
using Siemens.Automation.CompatibilityCheck.MetaAccess;

namespace Siemens.Automation.CompatibilityCheck
    {
    /// <summary>
    /// All installed products.
    /// </summary>    
    [ComVisible(false)]
    public sealed class InstalledProducts : ProductInfoList
        {
        /// <summary>
        /// Opened under HKEY_LOCAL_MACHINE by ReadInstalledPath, whose "Path" value is the install
        /// root.
        /// </summary>
        const string s_ProductRegistryKey = @"SOFTWARE\Siemens\Automation\_InstalledSW\TIAP16\EditionMain";
        internal InstalledProducts() : this(ReadInstalledPath())
            {
            }
        
        internal InstalledProducts(DirectoryInfo productVersionMetaDirectoryInfo)
            {
            // Only null is skipped here, so an empty or unset install path gives an empty list
            // rather than an error.
            if (productVersionMetaDirectoryInfo == null)
                return;

            // Holds the XML names already read, compared by List.Contains, so ordinal and
            // case-sensitive. Loose files are read first and win over pack entries: a loose
            // "A.xml" makes a pack entry "A.xml" be skipped, while "a.xml" is still read.
            var productXmlFilenames = new List <string>();
            var files = productVersionMetaDirectoryInfo.GetFiles ("*.xml");
            var dependentProducts = new ProductInfoList();
            foreach (var xmlFile in files)
                {
                var xmlFilename = xmlFile.Name;
                // CloseInput makes disposing the reader also close the stream opened by OpenRead.
                using (var xmlReader = XmlReader.Create (xmlFile.OpenRead(), new XmlReaderSettings { CloseInput = true }))
                    {
                    ReadInstalledInfoXml (xmlReader, string.Empty, xmlFile.Name, dependentProducts);
                    productXmlFilenames.Add (xmlFilename);
                    }
                }

            foreach (var mpkFile in productVersionMetaDirectoryInfo.GetFiles ("*.mpk"))
                {
                var mpkFilename = mpkFile.Name;
                var metaEntries = MetaEntry.GetEntries (mpkFile);
                foreach (var metaEntry in metaEntries)
                    using (metaEntry)
                        {
                        var xmlFilename = metaEntry.Name;
                        if (productXmlFilenames.Contains (xmlFilename))
                            continue;

                        using (var xmlReader = metaEntry.GetXml())
                            {
                            ReadInstalledInfoXml (xmlReader, mpkFilename, xmlFilename, dependentProducts);
                            productXmlFilenames.Add (xmlFilename);
                            }
                        }
                }

            // Called once, after every file, so references found in any file reach products from
            // all files.
            RemoveAllMatches(dependentProducts);
            }

        internal InstalledProducts(string installedPath) : this(GetProductVersionMetaDirectoryInfo(installedPath))
            {
            }

        #region non-public Methods
        internal static string ReadInstalledPath()
            {
            // A missing key gives an empty path.
            using (RegistryKey productRegistryKey = Registry.LocalMachine.OpenSubKey (s_ProductRegistryKey))
                {
                if (productRegistryKey == null)
                    return string.Empty;

                // A value that is absent or not a string gives null, which
                // GetProductVersionMetaDirectoryInfo treats like an empty path.
                return productRegistryKey.GetValue ("Path") as string;
                }
            }

        /// <summary>
        /// Does a single forward pass over one document, comparing element names in lower case but
        /// attribute names and values as written. productId holds the id of the enclosing
        /// ProductVersion and is cleared at its end tag. A ProductVersion met while an id is held,
        /// or one that is empty, is a reference instead: its ref becomes dependent once a
        /// ContainedProducts element has been seen in this call, a flag that is never cleared.
        /// </summary>
        void ReadInstalledInfoXml(XmlReader xmlReader, string mpkFilename, string xmlFilename, ProductInfoList dependentProducts)
            {
            string productId = string.Empty;
            bool isContainedProduct = false;

            while (xmlReader.Read())
                {
                switch (xmlReader.NodeType)
                    {
                    case XmlNodeType.Element:
                        switch (xmlReader.LocalName.ToLowerInvariant())
                            {
                            case "productversion":
                                // An empty element has no end tag, so an id taken from it would
                                // never be cleared; such elements fall through to the reference
                                // check.
                                if (string.IsNullOrEmpty (productId) && !xmlReader.IsEmptyElement)
                                    {
                                    productId = xmlReader.GetAttribute ("id");
                                    break;
                                    }

                                if (isContainedProduct)
                                    dependentProducts.Add (xmlReader.GetAttribute ("ref"));
                                break;

                            case "product":
                                if ("SupportPackage" == xmlReader.GetAttribute ("type"))
                                    break;
                            
                                // Takes the id of the enclosing ProductVersion, which is empty for
                                // a Product outside one; isHidden is true only for the exact text
                                // "true".
                                Add(new ProductInfoInternal (productId,
                                                             xmlReader.GetAttribute ("displayName"), xmlReader.GetAttribute ("displayVersion"),
                                                             "true" == xmlReader.GetAttribute ("isHidden"), xmlReader.GetAttribute ("type"),
                                                             mpkFilename, xmlFilename));
                                break;

                            case "updatesproduct":
                                dependentProducts.Add(xmlReader.GetAttribute ("ref"));
                                break;
                        
                            case "containedproducts":
                                isContainedProduct = true;
                                break;
                            }
                        break;

                    case XmlNodeType.EndElement:
                        if (xmlReader.LocalName.ToLowerInvariant() == "productversion")
                            {
                            productId = string.Empty;
                            }
                        break;
                    }
                }
            }

        static DirectoryInfo GetProductVersionMetaDirectoryInfo(string installedPath)
            {
            // Example: "D:\App" gives "D:\App\Meta\ProductVersion"; null or empty gives null.
            return !string.IsNullOrEmpty (installedPath) ? new DirectoryInfo (Path.Combine (Path.Combine (installedPath, "Meta"), "ProductVersion")) : null;
            }
        #endregion
        }
    }
