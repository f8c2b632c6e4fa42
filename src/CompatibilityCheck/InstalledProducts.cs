/*
 * Builds the list of installed products from product-version metadata in the Meta\ProductVersion
 * folder under an installation path; by default that path comes from a registry value under
 * HKEY_LOCAL_MACHINE. Loose XML files are read first. Then every entry of every .mpk archive is
 * read unless a file or entry with the same name was already read. Each file adds its products and
 * collects the ids of products it updates or contains. After every file is read, each installed
 * product whose id matches a collected id, taken as a regular expression, is removed.
 */
namespace Siemens.Automation.CompatibilityCheck
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;
	using Archiving;
	using Microsoft.Win32;
	using MetaAccess;
	
	
	[System.Runtime.InteropServices.ComVisible(false)]
	public sealed class InstalledProducts : ProductInfoList
	{
		private const string s_ProductRegistryKey = @"SOFTWARE\Siemens\Automation\_InstalledSW\TIAP16\EditionMain";
		
		
		#region [Constructors]
		
		/// <summary>
		/// A missing key gives an empty path, and a value that isn't a string gives null. Either
		/// way no directory is built and the list stays empty.
		/// </summary>
		internal InstalledProducts()
			: this(ReadInstalledPath())
		{
		}
		
		
		internal InstalledProducts(DirectoryInfo productVersionMetaDirectoryInfo)
		{
			// A null directory leaves the list empty. A directory object whose folder doesn't
			// exist makes GetFiles throw DirectoryNotFoundException.
			if (productVersionMetaDirectoryInfo == null)
				return;
			
			List<string> xmlFileList = new List<string>();
			
			FileInfo[] metaXmlProductVersionFileInfos =
				productVersionMetaDirectoryInfo.GetFiles("*.xml");
			
			ProductInfoList dependentProducts = new ProductInfoList();
			foreach (FileInfo productVersionFileInfo in metaXmlProductVersionFileInfos)
			{
				string xmlFilename = productVersionFileInfo.Name;
				// CloseInput makes the reader close the file stream it wraps.
				using (XmlReader xmlReader = XmlReader.Create(productVersionFileInfo.OpenRead(), new XmlReaderSettings { CloseInput = true }))
				{
					ReadInstalledInfoXml(xmlReader, string.Empty, productVersionFileInfo.Name, dependentProducts);
					xmlFileList.Add(xmlFilename);
				}
			}
			
			FileInfo[] metaMpkSetupFileInfos =
				productVersionMetaDirectoryInfo.GetFiles("*.mpk");
			
			foreach (FileInfo productVersionFileInfo in metaMpkSetupFileInfos)
			{
				foreach (MetaEntry metaEntry in MetaEntry.GetEntries(productVersionFileInfo))
				{
					using (metaEntry)
					{
						string xmlFilename = metaEntry.Name;
						// A name already read, as a loose file or from an earlier archive, is
						// skipped.
						if (xmlFileList.Contains(xmlFilename))
							continue;
						
						using (XmlReader xmlReader = metaEntry.GetXml())
						{
							ReadInstalledInfoXml(xmlReader, productVersionFileInfo.Name, xmlFilename, dependentProducts);
							xmlFileList.Add(xmlFilename);
						}
					}
				}
			}
			
			// Removing only after every file is read lets an update or containment listed in any
			// file remove products read from any other file.
			RemoveAllMatches(dependentProducts);
		}
		
		
		internal InstalledProducts(string installedPath)
			: this(GetProductVersionMetaDirectoryInfo(installedPath))
		{
		}
		#endregion
		
		#region [Methods]
		internal static string ReadInstalledPath()
		{
			using (RegistryKey productRegistryKey = Registry.LocalMachine.OpenSubKey(s_ProductRegistryKey))
			{
				if (productRegistryKey == null)
					return string.Empty;
				
				return productRegistryKey.GetValue("Path") as string;
			}
		}
		
		
		#region Node=ProductVersion
		/// <summary>
		/// Walks all nodes in order and compares element names case-insensitively. Each Product
		/// element takes the id of the ProductVersion it is in; ids from UpdatesProduct elements,
		/// and from ProductVersion elements seen while an id is already set after a
		/// ContainedProducts element, go into dependentProducts.
		/// </summary>
		private void ReadInstalledInfoXml(XmlReader xmlReader, string mpkFilename, string xmlFilename, ProductInfoList dependentProducts)
		{
			string productVersionId = string.Empty;
			bool containProducts = false;
			
			while (xmlReader.Read())
			{
				switch (xmlReader.NodeType)
				{
					case XmlNodeType.Element:
						switch (xmlReader.LocalName.ToLowerInvariant())
						{
							#region Node=ProductVersionId
							case "productversion":
								{
									// A non-empty ProductVersion element sets the id only while
									// none is set. If an id is already set and a ContainedProducts
									// element was seen, the element's ref is collected instead.
									if (string.IsNullOrEmpty(productVersionId) && !xmlReader.IsEmptyElement)
										productVersionId = xmlReader.GetAttribute("id");
									else if (containProducts)
										dependentProducts.Add(xmlReader.GetAttribute("ref"));
								}
								break;
							#endregion
							#region Node=ProductId
							case "product":
								{
									string productType = xmlReader.GetAttribute("type");
									if (productType == "SupportPackage")
									{
										// Support packages aren't listed. The continue statement
										// moves on to the next node of the while loop.
										continue;
									}
									
									string displayName = xmlReader.GetAttribute("displayName");
									string displayVersion = xmlReader.GetAttribute("displayVersion");
									bool isHidden = xmlReader.GetAttribute("isHidden") == "true";
									
									// A Product element outside any ProductVersion element gets an
									// empty id. isHidden is true only for the exact value "true".
									base.Add(new ProductInfoInternal(productVersionId, displayName, displayVersion, isHidden, productType, mpkFilename, xmlFilename));
								}
								break;
							#endregion
							#region Node=UpdatesProductRef
							case "updatesproduct":
								{
									string productId = xmlReader.GetAttribute("ref");
									dependentProducts.Add(productId);
								}
								break;
							#endregion
							#region Node=ContainedProducts
							case "containedproducts":
								{
									// The flag stays set for the rest of this file.
									containProducts = true;
								}
								break;
							#endregion
						}
						break;
					case XmlNodeType.EndElement:
						switch (xmlReader.LocalName.ToLowerInvariant())
						{
							#region Node-ProductVersionId
							case "productversion":
								{
									productVersionId = string.Empty;
								}
								break;
							#endregion
						}
						break;
				}
			}
		}
		#endregion
		
		
		private static DirectoryInfo GetProductVersionMetaDirectoryInfo(string installedPath)
		{
			if (string.IsNullOrEmpty(installedPath))
				return null;
			
			// An installation path X gives X\Meta\ProductVersion.
			string productVersionPath = Path.Combine(Path.Combine(installedPath, "Meta"), "ProductVersion");
			return new DirectoryInfo(productVersionPath);
		}
		#endregion
	}
}
