/*
 * Holds one pairwise finding: a reaction, a message and up to two products. Each product is stored
 * as a fresh ProductInfo built from the id, name and version of the one passed in, so later
 * changes to the caller's objects don't reach it. Matches compares two findings regardless of
 * product order. The argument then acts as the criterion: where it gives a display name or
 * version, this finding's products must carry the same values.
 */
namespace Siemens.Automation.CompatibilityCheck
{
	using System;
	
	
	public class Incompatibility : ResultBase
	{
		#region [Constructors]
		internal Incompatibility(Reaction reaction, string displayMessage, ProductInfo product1, ProductInfo product2)
			: base(reaction, displayMessage)
		{
			m_ProductInfo1 = (ProductInfo)product1.Clone();
			// product1 must not be null; product2 may be null, and a null second product makes the
			// id and display-name getters return null.
			m_ProductInfo2 = (product2 == null) ? null : (ProductInfo)product2.Clone();
		}
		
		internal Incompatibility(Reaction reaction, string displayMessage, string product1Id, string product2Id)
			: base(reaction, displayMessage)
		{
			// Only the ids are known here. Name and version are null, so FullDisplayName falls
			// back to the id, and as a criterion these products match any name and version.
			m_ProductInfo1 = new ProductInfo(product1Id, null, null);
			m_ProductInfo2 = new ProductInfo(product2Id, null, null);
		}
		#endregion
		
		#region [Properties]
		internal ProductInfo ProductInfo1
		{
			get { return m_ProductInfo1; }
			// The value must not be null, because it is cloned before it is stored.
			set { m_ProductInfo1 = (ProductInfo)value.Clone(); }
		}
		
		internal ProductInfo ProductInfo2
		{
			get { return m_ProductInfo2; }
			set { m_ProductInfo2 = (ProductInfo)value.Clone(); }
		}
		
		public string ProductId1
		{
			get { return (m_ProductInfo1 == null) ? null : m_ProductInfo1.Id; }
		}
		
		public string ProductId2
		{
			get { return (m_ProductInfo2 == null) ? null : m_ProductInfo2.Id; }
		}
		
		public string ProductDisplayName1
		{
			get { return (m_ProductInfo1 == null) ? null : m_ProductInfo1.FullDisplayName; }
		}
		
		public string ProductDisplayName2
		{
			get { return (m_ProductInfo2 == null) ? null : m_ProductInfo2.FullDisplayName; }
		}
		#endregion
		
		#region [Methods]
		/// <summary>
		/// The reactions must be equal first. Then the ids must line up either in the same order or
		/// swapped; in the swapped case the products are passed crosswise, so each is compared with
		/// its counterpart. Example: (A,B) against a criterion (B,A) checks B with B and A with A.
		/// </summary>
		public bool Matches(Incompatibility criteria)
		{
			if (criteria == null)
				return false;
			
			if (!Reaction.Equals(criteria.Reaction))
				return false;
			
			if (ProductId1 == criteria.ProductId1 && ProductId2 == criteria.ProductId2)
				return criteria.Matches(m_ProductInfo1, m_ProductInfo2);
			
			// else
			if (ProductId1 == criteria.ProductId2 && ProductId2 == criteria.ProductId1)
				return criteria.Matches(m_ProductInfo2, m_ProductInfo1);

			return false;
		}
		
		/// <summary>
		/// The arguments are the other finding's products, and this instance supplies the criteria.
		/// Two nulls match. A null argument against a set criterion fails, while a set argument
		/// against a null criterion passes, because ProductInfo.Matches accepts null.
		/// </summary>
		private bool Matches(ProductInfo productInfo1, ProductInfo productInfo2)
		{
			return
				((productInfo1 == null && m_ProductInfo1 == null) || (productInfo1 != null && productInfo1.Matches(m_ProductInfo1))) &&
				((productInfo2 == null && m_ProductInfo2 == null) || (productInfo2 != null && productInfo2.Matches(m_ProductInfo2)));
		}
		#endregion
		
		#region Fields
		private ProductInfo m_ProductInfo1;
		private ProductInfo m_ProductInfo2;
		#endregion
	}
}
