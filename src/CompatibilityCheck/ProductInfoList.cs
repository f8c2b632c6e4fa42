namespace Siemens.Automation.CompatibilityCheck
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using InfoBase;
	
	
	/// <summary>
	/// List of products with lookups in which the stored ids act as regex patterns matched against
	/// a given id.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ProductInfoList : List<ProductInfo>, ICloneable
	{
		#region [Methods]
		/// <summary>
		/// Each stored id is used as the pattern and the argument as input, for example the stored
		/// "TIA_AOP31_[0-9]{2}" matches "TIA_AOP31_07". The match is not anchored.
		/// </summary>
		internal bool ContainsItemsMatchingToId(string id)
		{
			return ContainsMatchingId(new RegexMatchingDetector(id));
		}
		
		
		internal bool ContainsId(string id)
		{
			return ContainsMatchingId(new EqualityMatchingDetector(id));
		}
		
		
		/// <summary>
		/// Builds a concrete product from the first pattern that matches. Its display name and
		/// version are used as replacement templates, so groups such as $1 take their text from the
		/// id.
		/// </summary>
		internal ProductInfo GetItemMatchingToId(string id)
		{
			foreach (ProductInfo productInfo in this)
			{
				Regex regex = new Regex(productInfo.Id);
				if (regex.Match(id).Success)
				{
					string displayName = productInfo.DisplayName;
					displayName = (displayName == null) ? null : regex.Replace(id, displayName);
					
					string displayVersion = productInfo.DisplayVersion;
					displayVersion = (displayVersion == null) ? null : regex.Replace(id, displayVersion);
					
					return new ProductInfo(id, displayName, displayVersion);
				}
			}
			
			return null;
		}


        /// <summary>
        /// Exact, case-sensitive id lookup. Throws when id is null.
        /// </summary>
        internal ProductInfo this[string id]
        {
            get
            {
                foreach (ProductInfo productInfo in this)
                {
                    if ( id.Equals(productInfo.Id) )
                    {
                        return productInfo;
                    }
                }
                return null;
            }
        }

		internal void RemoveAll(ProductInfoList productInfos, ProductLines productLines)
		{
			foreach (ProductInfo productInfo in productInfos)
				Remove(productInfo, productLines);
		}
		
		internal void UpgradeAll(ProductInfoList productInfos, ProductLines productLines)
		{
			foreach (ProductInfo productInfo in productInfos)
				Upgrade(productInfo, productLines);
		}
		
		/// <summary>
		/// Without a product line, only an equal ProductInfo is removed. With one, only the last
		/// installed entry that falls in the same line is removed.
		/// </summary>
		internal void Remove(ProductInfo productInfo, ProductLines productLines)
		{
			ProductInfoList productLine = productLines.LocateProductLine(productInfo.Id);
			if (productLine == null)
			{
				base.Remove(productInfo);
				return;
			}
			
			/* Upgrading from a specified older version to a newer version
			 * remarks:
			 * It is possible that a user wants to upgrade a certain specified product to a newer version.
			 * In this case the older product version may not be specified in the relevant XML file.
			 * Therefore it is not sufficient to compare the productInfo objects with each other.
			 * Instead the products will be identified by their productInfo.Id
			 * with the help of a regular expression.
			 * For example if the user wants to uprgrade an old version
			 * "Drivers/TIA_AOP31_00 00_00_00_02 00.90.00.11" to a newer version "Drivers/TIA_AOP31_01 01_00_00_02 00.90.00.27"
			 * then "TIA_AOP31_00" will be replaced by "TIA_AOP31_01".
			 * Hence the newer variant "TIA_AOP31_01" will be used during compatibility check.
			 * Example of a regular expression: TIA_AOP31_[0-9]{2}
			 * Identifier: TIA_AOP31_ with 00 - 99 after the second underline.
			 * After calling this method the old version is no longer needed because it has been upgraded.
			 */
			for (int i = Count - 1; 0 <= i; --i)
			{
				if (productLine.ContainsItemsMatchingToId(this[i].Id))
				{
					RemoveAt(i);
					break;
				}
			}
		}
		
		internal void Upgrade(ProductInfo productInfo, ProductLines productLines)
		{
			ProductInfoList productLine;
			ProductInfo foundProduct;
			productLines.LocateProductInfo(productInfo.Id, out productLine, out foundProduct);
			
			/* Upgrading from a specified older version to a newer version
			 * remarks:
			 * It is possible that a user wants to upgrade a certain specified product to a newer version.
			 * In this case the older product version may not be specified in the subcomponent XML file.
			 * Therefore it is not sufficient to compare the productInfo objects with each other.
			 * Instead the products will be identified by their productInfo.Id
			 * with the help of a regular expression.
			 * For example if the user wants to uprgrade an old version
			 * "Drivers/TIA_AOP31_00 00_00_00_02 00.90.00.11" to a newer version "Drivers/TIA_AOP31_01 01_00_00_02 00.90.00.27"
			 * then "TIA_AOP31_00" will be replaced by "TIA_AOP31_01".
			 * Hence the newer variant "TIA_AOP31_01" will be used during compatibility check.
			 * Example of a regular expression: TIA_AOP31_[0-9]{2}
			 * Identifier: TIA_AOP31_ with 00 - 99 after the second underline.
			 * After calling this method the old version is no longer needed because it has been upgraded.
			 */

			for (int i = Count - 1; 0 <= i; --i)
			{
				// Stops early when this exact id is already present; nothing is replaced or added.
				string productId = this[i].Id;
				if (productInfo.Id.Equals(productId))
					return;
				
				if (productLine != null && productLine.ContainsItemsMatchingToId(productId))
					RemoveAt(i);
			}

			// A bare id with no display data takes the name and version found in the rules, so
			// messages can show readable names.
			if (foundProduct != null &&
				string.IsNullOrEmpty(productInfo.DisplayName) &&
				string.IsNullOrEmpty(productInfo.DisplayVersion))
			{
				if (!string.IsNullOrEmpty(foundProduct.DisplayName) ||
					!string.IsNullOrEmpty(foundProduct.DisplayVersion))
				{
					productInfo = new ProductInfo(productInfo.Id, foundProduct.DisplayName, foundProduct.DisplayVersion);
				}
			}

			Add(productInfo);
		}
		
		internal void Add(string id)
		{
			Add(new ProductInfo(id, null, null));
		}
		
		/// <summary>
		/// Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
		/// </summary>
		protected void RemoveAllMatches(ProductInfoList collection)
		{
			for (int i = Count - 1; 0 <= i; --i)
			{
				if (collection != null && collection.ContainsItemsMatchingToId(this[i].Id))
					RemoveAt(i);
			}
		}
		
		private bool ContainsMatchingId(IMatchingDetector matchingDetector)
		{
			foreach (ProductInfo productInfo in this)
			{
				if (matchingDetector.IsMatching(productInfo.Id))
					return true;
			}
			
			return false;
		}
		#endregion
		
		#region Implementation of ICloneable
		/// <summary>
		/// Shallow copy: the items are shared, not cloned.
		/// </summary>
		public object Clone()
		{
			ProductInfoList productInfoList = new ProductInfoList();
			foreach (ProductInfo productInfo in this)
				productInfoList.Add(productInfo);
			return productInfoList;
		}
		#endregion
		
		
		#region Nested type: IMatchingDetector
		private interface IMatchingDetector
		{
			bool IsMatching(string pattern);
		}
		#endregion
		
		
		#region Nested type: RegexMatchingDetector
		private sealed class RegexMatchingDetector : IMatchingDetector
		{
			private readonly string m_Id;
			
			public RegexMatchingDetector(string id)
			{
				m_Id = id;
			}
			
			/// <summary>
			/// The parameter is the stored id, used as the pattern. A new Regex is built on every
			/// call.
			/// </summary>
			bool IMatchingDetector.IsMatching(string pattern)
			{
				return new Regex(pattern).IsMatch(m_Id);
			}
		}
		#endregion
		
		
		#region Nested type: EqualityMatchingDetector
		private sealed class EqualityMatchingDetector : IMatchingDetector
		{
			private readonly string m_Id;
			
			public EqualityMatchingDetector(string id)
			{
				m_Id = id;
			}
			
			bool IMatchingDetector.IsMatching(string pattern)
			{
				return pattern.Equals(m_Id);
			}
		}
		#endregion
	}
}
