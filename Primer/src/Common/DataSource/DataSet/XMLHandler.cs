using System;
using System.Xml;

namespace Primer.Common.DataSource.DataSet
{
	/// <summary>
	/// Reads data out of XML files.
	/// </summary>
	public class XMLHandler
	{
		private XMLHandler()
		{
		}

		/// <summary>
		/// Loads the XML file and returns the nodes the XPath selects; a missing file throws.
		/// </summary>
		public static XmlNodeList FetchNodeListFromXMLFile(string xPath, string fileName)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(fileName);
			return xmlDocument.SelectNodes(xPath);
		}
	}
}
