/*
 * Loads a setup XML file into this document with DTD processing prohibited and no resolver. It
 * exposes the culture from the root's language attribute and the products to add and remove that
 * are listed under the root's child elements. AppendSave must follow construction: it replaces the
 * Compatibility element under the root with one built from a CompatibilityResult and rewrites the
 * same file.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Siemens.Automation.CompatibilityCheck
    {
    /// <summary>
    /// Wrapper class around a SetupInfo.xml file.
    /// </summary>
    sealed class SetupInfo : XmlDocument
        {
        readonly FileInfo m_FileInfo;
        readonly CultureInfo m_CultureInfo;

        readonly ProductInfoList m_ProductsToBeAdded = new ProductInfoList();
        readonly ProductInfoList m_ProductsToBeRemoved = new ProductInfoList();

        internal SetupInfo(FileInfo fileInfo)
        {
            m_FileInfo = fileInfo;

            // The reader uses this document's NameTable, so atomized names are shared with the
            // document.
            using (var fileStream = m_FileInfo.OpenRead())
            using (XmlReader reader = new XmlTextReader(fileStream, NameTable) { XmlResolver = null, ProhibitDtd = true })
                {
                Load (reader);
                }

            var topElement = DocumentElement;
            if (topElement == null)
                throw new XmlException ("Missing root node");

            // GetAttribute returns empty text for a missing attribute, so an absent tag and an
            // empty one both fall back to "en".
            var languageTag = topElement.GetAttribute ("language");
            if (string.IsNullOrEmpty (languageTag))
                languageTag = "en";

            // An unknown tag throws from GetCultureInfo, which is not an XmlException.
            m_CultureInfo = CultureInfo.GetCultureInfo (languageTag);

            // Only direct child elements of the root are passed on; ImportFrom then decides by
            // that child's name whether its ProductVersion elements are read.
            foreach (object childNode in topElement.ChildNodes)
                {
                    XmlElement element = childNode as XmlElement;
                    if (element != null)
                        ImportFrom(element);
                }
        }

        /// <summary>
        /// The current culture for error messages
        /// </summary>
        public CultureInfo CultureInfo {
            get {
                return m_CultureInfo; 
		        }
	        }


        /// <summary>
        /// List over products that will be loaded into TIA
        /// </summary>
        public ProductInfoList ProductsToBeAdded {
            get { return m_ProductsToBeAdded; }
	        }

        /// <summary>
        /// List over products that will be unloaded from TIA
        /// </summary>
        public ProductInfoList ProductsToBeRemoved {
            get { return m_ProductsToBeRemoved; }
	        }

        /// <summary> 
        /// Appends the compability statements to the content and store it in the initial setupInfo.xml file.
        /// </summary>
        internal void AppendSave (CompatibilityResult result)
            {
            var documentElement = DocumentElement;
            if (documentElement == null)
                throw new XmlException ("Empty XML document");

            // Remove old version
            foreach (XmlNode xmlNode in documentElement.ChildNodes)
                {
                XmlElement element = xmlNode as XmlElement;
                if (element != null && element.Name == "Compatibility")
                    documentElement.RemoveChild (element);
                }
        
            var compatibilityElement = CreateElement ("Compatibility");

            // This statement is always passed on and read without a null check, so the result must
            // supply it; the other two are optional.
            AppendToElementV11 (compatibilityElement, result.IssuesCausedByInstallation, "IssuesAddedRemovedProductsOnly");
            if (result.IssuesBeforeInstallation != null)
                {
                AppendToElementV11 (compatibilityElement, result.IssuesBeforeInstallation, "IssuesBeforeInstallation");
                }
            if (result.IssuesAfterInstallation != null)
                {
                AppendToElementV11 (compatibilityElement, result.IssuesAfterInstallation, "IssuesAfterInstallation");
                }

            // The new element goes after all existing children of the root.
            documentElement.AppendChild (compatibilityElement);


            // Save content into file
            using (var fileStream = m_FileInfo.OpenWrite())
                {
                this.Save (fileStream);
                // OpenWrite does not truncate: writing 800 bytes over a 1000-byte file would leave
                // 200 old bytes, which SetLength cuts off.
                fileStream.SetLength (fileStream.Position);
                }
            }

            #region non-public Methods

        /// <summary>
        /// Reads the ProductVersion children of one root child, matching names case-sensitively.
        /// Under AddedProducts each becomes a ProductInfo, with an empty name or version stored as
        /// null; under RemovedProducts only the id is added. Any other parent is ignored.
        /// </summary>
        void ImportFrom(XmlNode elementNode)
            {
            foreach (object childNode in elementNode.ChildNodes)
                {
                XmlElement element = childNode as XmlElement;
                if (element != null)
                    if (element.LocalName.Equals("ProductVersion"))
                        {
                        string id = element.GetAttribute ("id");

                        switch (elementNode.LocalName)
                            {
                            case "AddedProducts":
                                string displayName = element.GetAttribute ("displayName");
                                string displayVersion = element.GetAttribute("displayVersion");
                                m_ProductsToBeAdded.Add (new ProductInfo (id, string.IsNullOrEmpty(displayName) ? null : displayName, string.IsNullOrEmpty (displayVersion) ? null : displayVersion));
                                break;

                            case "RemovedProducts":
                                m_ProductsToBeRemoved.Add (id);
                                break;
                            }
                        }
                }
            }


        /// <summary>
        /// Writes a child named statementName only for the ExitInstallation and DisplayMessage
        /// reactions; any other reaction adds nothing. Its result attribute is the enum member's
        /// name, e.g. "ExitInstallation", and it gets a DisplayMessage child only when the message
        /// is non-empty.
        /// </summary>
        void AppendToElementV11 (XmlNode element, CompatibilityStatement statement, string statementName)
	        {
            switch (statement.Reaction)
                {
                case Reaction.ExitInstallation:
                case Reaction.DisplayMessage:
                    {
                    var child = CreateElement (statementName);
                    child.SetAttribute ("result", Enum.GetName (typeof(Reaction), statement.Reaction));
                   
                    if (!string.IsNullOrEmpty (statement.DisplayMessage))
                        {
                        var msgElement = CreateElement ("DisplayMessage");
                        
                        var messageText = statement.DisplayMessage;        
                        // A text node is escaped on save, so markup characters in the message stay
                        // text.
                        msgElement.AppendChild (CreateTextNode (messageText));
                        
                        child.AppendChild (msgElement);
                        }        

                    element.AppendChild (child);
                    break;
                    }
                }
            }
            #endregion
        }
    }
