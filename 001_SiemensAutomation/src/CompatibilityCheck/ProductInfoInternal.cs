/*
 * Adds to ProductInfo the details InstalledProducts reads for an installed product: the hidden
 * flag, the product type, and the pack and XML file names it came from.
 */
namespace Siemens.Automation.CompatibilityCheck
    {
    /// <summary>
    /// Product information extended by the details of an installed product.
    /// </summary>
    sealed class ProductInfoInternal : ProductInfo
        {
        /// <summary>
        /// True only when the isHidden attribute was exactly "true".
        /// </summary>
        readonly bool m_IsHidden;
        readonly string m_ProductType;
        /// <summary>
        /// Empty when the XML came from a loose file rather than a pack entry.
        /// </summary>
        readonly string m_MpkFilename;
        readonly string m_XmlFilename;

        internal ProductInfoInternal (string id, string displayName, string displayVersion, bool isHidden, string productType, string mpkFilename, string xmlFilename) : base (id, displayName, displayVersion)
            {
            m_IsHidden = isHidden;
            m_ProductType = productType;
            m_MpkFilename = mpkFilename;
	        m_XmlFilename = xmlFilename;
            }

        public bool IsHidden {
            get {
                return m_IsHidden; 
		        }
	        }

        public string ProductType {
            get {
                return m_ProductType; 
		        }
	        }

        public string MpkFilename {
            get {
                return m_MpkFilename; 
		        }
	        }

        public string XmlFilename {
            get {
                return m_XmlFilename; 
		        }
	        }
        }
    }
