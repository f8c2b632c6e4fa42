/*
 * Holds a product's id, display name and display version; the subclass adds a hidden flag, a
 * product type and the names of the files it was read from. Equals compares all three strings
 * exactly. Matches treats its argument as a criterion, and a criterion with blank name and version
 * matches anything.
 */
namespace Siemens.Automation.CompatibilityCheck
{
	using System;
	using System.Xml;
	
	
	public class ProductInfo : ICloneable, IEquatable<ProductInfo>
	{
		private readonly string m_Id;
		private readonly string m_DisplayName;
		private readonly string m_DisplayVersion;
		
		
		#region [Properties]
		internal string Id
		{
			get { return m_Id; }
		}
		
		internal string DisplayName
		{
			get { return m_DisplayName; }
		}
		
		internal string DisplayVersion
		{
			get { return m_DisplayVersion; }
		}
		
		internal string FullDisplayName
		{
			get
			{
				// string.Concat turns nulls into empty strings. Name "A" with a null version gives
				// "A ", and null name and version give " ", which trims to empty and falls back to
				// the id.
				string fullDisplayName = string.Concat(m_DisplayName, ' ', m_DisplayVersion);
				if (string.IsNullOrEmpty(fullDisplayName.Trim()))
					fullDisplayName = m_Id;
				return fullDisplayName;
			}
		}
		#endregion
		
		
		#region [Constructors]
		internal ProductInfo(string id, string displayName, string displayVersion)
		{
			m_Id = id;
			m_DisplayName = displayName;
			m_DisplayVersion = displayVersion;
		}
		
		
		/// <summary>
		/// An empty or missing name or version becomes null. The id is kept as read.
		/// </summary>
		internal ProductInfo(XmlReader xmlReader)
			: this(xmlReader.GetAttribute("id"), ValueOrNull(xmlReader.GetAttribute("displayName")), ValueOrNull(xmlReader.GetAttribute("displayVersion")))
		{
		}
		#endregion
		
		
		#region [Methods]
		/// <summary>
		/// The criterion's id is ignored. A null criterion matches, and so does one with blank name
		/// and version. Otherwise name and version must be equal, with null and "" counted as
		/// different: ("S7","V1") matches ("S7",null) but not (null,"V1").
		/// </summary>
		internal bool Matches(ProductInfo criteriaProductInfo)
		{
			if (criteriaProductInfo == null)
				return true;
			
			string criteriaDisplayName = criteriaProductInfo.DisplayName;
			string criteriaDisplayVersion = criteriaProductInfo.DisplayVersion;
			
			return
				(string.IsNullOrEmpty(criteriaDisplayName) && string.IsNullOrEmpty(criteriaDisplayVersion)) ||
				(string.Equals(m_DisplayName, criteriaDisplayName) && string.Equals(m_DisplayVersion, criteriaDisplayVersion));
		}
		#endregion
		
		
		#region Implementation of ICloneable
		/// <summary>
		/// Always returns a plain ProductInfo, so the hidden flag, type and file names of a
		/// ProductInfoInternal are not copied.
		/// </summary>
		public object Clone()
		{
			return new ProductInfo(m_Id, m_DisplayName, m_DisplayVersion);
		}
		#endregion
		
		
		#region Implementation of IEquatable<ProductInfo>
		/// <summary>
		/// List&lt;ProductInfo&gt; operations such as Contains and Remove use this comparison
		/// through the default equality comparer.
		/// </summary>
		public bool Equals(ProductInfo criteria)
		{
			if (criteria == null)
				return false;
			
			return
				m_Id == criteria.m_Id &&
				m_DisplayName == criteria.m_DisplayName &&
				m_DisplayVersion == criteria.m_DisplayVersion;
		}
		#endregion
		
		
		private static string ValueOrNull(string value)
		{
			if (string.IsNullOrEmpty(value))
				return null;
			
			return value;
		}
	}
	
	
	internal sealed class ProductInfoInternal : ProductInfo
	{
		private readonly bool m_IsHidden;
		public bool IsHidden { get { return m_IsHidden; } }
		private readonly string m_ProductType;
		public string ProductType { get { return m_ProductType; } }
		
		private readonly string m_MpkFilename;
		public string MpkFilename { get { return m_MpkFilename; } }
		private readonly string m_XmlFilename;
		public string XmlFilename { get { return m_XmlFilename; } }
		
		internal ProductInfoInternal(string id, string displayName, string displayVersion, bool isHidden, string productType, string mpkFilename, string xmlFilename)
			: base(id, displayName, displayVersion)
		{
			m_IsHidden = isHidden;
			m_ProductType = productType;
			
			m_MpkFilename = mpkFilename;
			m_XmlFilename = xmlFilename;
		}
	}
}
