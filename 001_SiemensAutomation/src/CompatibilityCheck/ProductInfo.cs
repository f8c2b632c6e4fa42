/*
 * Holds a product's id, display name and display version, fixed at construction. Matches compares
 * only name and version against criteria, while Equals also compares the id. All comparisons are
 * ordinal, and null is equal only to null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace Siemens.Automation.CompatibilityCheck
    {
    /// <summary>
    /// Stores the information about a product (ID and version)
    /// </summary>
    public class ProductInfo : ICloneable , IEquatable<ProductInfo>
    {
        readonly string m_Id;
        readonly string m_DisplayName;
        readonly string m_DisplayVersion;

        /// <summary>
        /// Constructor to reconstruct <see cref="ProductInfo" />.
        /// </summary>
        internal ProductInfo(string id, string displayName, string displayVersion)
            {
            m_Id = id;
            m_DisplayName = displayName;
            m_DisplayVersion = displayVersion;
            }

        /// <summary>
        /// Reads attributes of the reader's current element; an empty name or version becomes null,
        /// while the id is kept as read and is null when missing.
        /// </summary>
        internal ProductInfo(XmlReader xmlReader)
            : this(xmlReader.GetAttribute("id"),
                    ValueOrNull(xmlReader.GetAttribute("displayName")),
                    ValueOrNull(xmlReader.GetAttribute("displayVersion")))
        {
        }

        internal string Id => m_Id;

        internal string DisplayName => m_DisplayName;

        internal string DisplayVersion => m_DisplayVersion;

        /// <summary>
        /// Example: name "Editor" and version "V2" give "Editor V2". With both null the text is a
        /// single space, which trims to empty, so the id is returned; with only a name a trailing
        /// space remains.
        /// </summary>
        internal string FullDisplayName {
            get {
                string fullDisplayName = m_DisplayName + ' '
                                         + m_DisplayVersion;
                return !string.IsNullOrEmpty(fullDisplayName.Trim()) ? fullDisplayName : m_Id;
                }
            }

        internal bool Matches(ProductInfo criteriaProductInfo)
            {
            // No criteria matches every product; the id is never compared.
            if (criteriaProductInfo == null)
                return true;

            string criteriaDisplayName = criteriaProductInfo.DisplayName;
            string criteriaDisplayVersion = criteriaProductInfo.DisplayVersion;
            // When both criteria parts are not set, && binds first, so the empty test decides;
            // otherwise a null display name here compares unequal to a set one.
            return (string.IsNullOrEmpty (criteriaDisplayName) && string.IsNullOrEmpty (criteriaDisplayVersion) || 
                    string.Equals (m_DisplayName, criteriaDisplayName) && string.Equals (m_DisplayVersion, criteriaDisplayVersion));
            }

        /// <summary>
        /// Always builds a plain ProductInfo, so a clone of a derived instance keeps only these
        /// three fields.
        /// </summary>
        public object Clone()
        {
            return new ProductInfo(m_Id, m_DisplayName, m_DisplayVersion);
        }

        public bool Equals(ProductInfo criteria)
        {
            if (criteria == null) return false;

            return m_Id == criteria.m_Id && m_DisplayName == criteria.m_DisplayName && m_DisplayVersion == criteria.m_DisplayVersion;
        }

        private static string ValueOrNull(string value)
            {
            return !string.IsNullOrEmpty(value) ? value : null;
            }
        }

    } 
