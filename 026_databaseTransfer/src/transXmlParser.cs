/*
 * Parses a transfer XML string and copies element values, in document order, into a list of
 * parameter slots supplied by the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace databaseTransfer
{
    public class transXmlParser
    {
        private string xmlData;
        private XPathDocument doc;
        private XPathNavigator nav;
        private XPathNodeIterator nodes;
        private XPathNavigator nodesNavigator;

        public transXmlParser(string xml)
        {
            this.xmlData = xml;
        }

        /// <summary>
        /// Selects the first match of startNode, then copies it and each following sibling element
        /// into currentNodes by position. The list needs at least as many entries as there are such
        /// elements, and element names are never compared with slot names.
        /// </summary>
        public void ReadNodes(string startNode, List<cmdLineElement> currentNodes)
        {
            int nodeCount = 0;

            doc = new XPathDocument(new StringReader(xmlData));
            if (doc == null) { return; }
            nav = doc.CreateNavigator();

            nodes = nav.Select(startNode);

            nodes.MoveNext();
            nodesNavigator = nodes.Current;
            while (nodesNavigator.NodeType == XPathNodeType.Element)
            {
                // Value is the element's text content, so an empty element such as
                // <DatabaseUser></DatabaseUser> gives an empty string.
                currentNodes[nodeCount].nodeValue = nodesNavigator.Value;
                nodeCount++;
                if (!nodesNavigator.MoveToNext()) { break; }
            }
        }
    }

}
