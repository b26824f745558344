/*
 * Reads command-line XML into a list of named values that holds the report settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.XPath;

namespace PRIVARA.ReportUtility
{
  public class xmlParser
  {
    XPathDocument doc;
    XPathNavigator nav;
    XPathNodeIterator nodes;
    XPathNavigator nodesNavigator;
    string xmlData;

    public xmlParser(string xml)
    {
      this.xmlData = xml;
    }

    public void ReadNodes(string startNode, List<cmdLineElement> currentNodes)
    {
      if (xmlData == null)
        return;

      doc = new XPathDocument(new StringReader(xmlData));
      if (doc == null)
        return;

      nav = doc.CreateNavigator();
      nodes = nav.Select(startNode);

      nodes.MoveNext();
      nodesNavigator = nodes.Current;

      // Collection starts at the first element matching startNode and follows its next siblings,
      // stopping at the first sibling that is not an element or when none is left, so elements
      // before the start node are not read. Each element becomes a param entry whose value is its
      // inner XML, and the list is then sorted so callers can binary-search it.
      while (nodesNavigator.NodeType == XPathNodeType.Element)
      {
        var structure = new cmdLineElement();

        structure.node = nodesNavigator.Name;
        structure.nodeType = nodeTypeEnum.param;
        structure.nodeValue = nodesNavigator.InnerXml;
        currentNodes.Add(structure);

        // if at end stop
        if (nodesNavigator.MoveToNext())
          continue;

        break;
      }
      currentNodes.Sort();
    }


  }
}
