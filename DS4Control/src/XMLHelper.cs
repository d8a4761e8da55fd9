/*
 * Extension methods on XmlDocument read and write element text and attributes addressed by XPath.
 * The readers query with SelectSingleNode or SelectNodes and return the caller's default when
 * nothing matches. The writers create any missing elements through GenerateXPathXmlElements, which
 * walks the path one segment at a time and appends each new element under the last node it
 * reached. A segment ending in "[]" always gets a new element, so repeated writes to such a path
 * add sibling entries instead of overwriting one.
 */
namespace DS4Control
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public static class XMLHelper
    {
        public static void SetXMLValue(this XmlDocument Document, string Path, string Value)
        {
            XmlNode node = null;
            // A trailing "[]" skips the lookup, so every call appends a fresh element for the
            // value rather than reusing an existing match.
            if (Path.EndsWith("[]"))
            {
                node = GenerateXPathXmlElements(Document, Path);
            }
            else
            {
                node = Document.SelectSingleNode(Path);
                if (node == null)
                {
                    node = GenerateXPathXmlElements(Document, Path);
                }
            }
            node.InnerText = Value;
        }

        public static string GetXMLValue(this XmlDocument Document, string Path, string DefaultValue = null)
        {
            XmlNode node = Document.SelectSingleNode(Path);
            if (node == null)
            {
                return DefaultValue;
            }
            return node.InnerText;
        }

        public static string[] GetXMLValueArray(this XmlDocument Document, string Path)
        {
            XmlNodeList nodes = Document.SelectNodes(Path);
            if (nodes == null)
            {
                return null;
            }

            List<string> array = new List<string>();
            foreach (XmlNode node in nodes)
            {
                array.Add(node.InnerText);
            }
            return array.ToArray();
        }
        public static string GetXMLAttributeValue(this XmlDocument Document, string Path, string AttributeName, string DefaultValue = null)
        {
            XmlNode node = Document.SelectSingleNode(Path);
            if (node == null){
                return DefaultValue;
            }
            // A node that exists but lacks the attribute also yields DefaultValue.
            if (node.Attributes[AttributeName] == null)
            {
                return DefaultValue;
            }
            return node.Attributes[AttributeName].Value;
        }

        public static void SetXMLAttributeValue(this XmlDocument Document, string Path, string AttributeName, string Value)
        {
            XmlNode node = Document.SelectSingleNode(Path);
            if (node == null)
            {
                node = GenerateXPathXmlElements(Document, Path);
            }

            // SetNamedItem replaces any attribute already present with the same name, so repeated
            // calls overwrite the value instead of adding duplicates.
            XmlAttribute attr = Document.CreateAttribute(AttributeName);
            attr.Value = Value;
            node.Attributes.SetNamedItem(attr);
        }
        /// <summary>
        /// Create any missing elements along the length of an xpath. Returns the element the xpath points to.
        /// </summary>
        private static XmlNode GenerateXPathXmlElements(this XmlDocument xmlDocument, string xpath)
        {
            // Starting at the document node makes the first segment become the root element; a
            // null document or empty path returns this starting value unchanged.
            XmlNode result = xmlDocument;

            if (xmlDocument != null && !string.IsNullOrEmpty(xpath))
            {
                string[] xpathparts = xpath.Split('/');
                string processedxpath = string.Empty;

                foreach (string xpathpart in xpathparts)
                {
                    // Empty pieces from the leading "/" are skipped; for example "/a/b" splits
                    // into "", "a", "b" and builds "/a" and then "/a/b".
                    if (!string.IsNullOrEmpty(xpathpart))
                    {
                        processedxpath += "/" + xpathpart.Trim();
                        XmlNode elem = null;
                        // Segments marked "[]" are never looked up, so a new element is always
                        // created there and later segments are placed beneath it.
                        if (!xpathpart.EndsWith("[]"))
                        {
                            elem = xmlDocument.SelectSingleNode(processedxpath);
                        }

                        if (elem == null)
                        {
                            // The element name is the segment with "[]" removed, appended as the
                            // last child of the previous node.
                            elem = xmlDocument.CreateElement(xpathpart.Replace("[]", string.Empty));
                            result.AppendChild(elem);
                        }

                        result = elem;
                    }
                }
            }

            return result;
        }
    }
}
