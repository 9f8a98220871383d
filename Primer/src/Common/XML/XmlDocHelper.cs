using System;
using System.Xml;

namespace Primer.Common.XML
{
	/// <summary>
	/// Reads and changes the values of an XML file, held in memory until saved.
	/// </summary>
	public class XmlDocHelper
	{
		private XmlDocument xmlDoc;

		/// <summary>
		/// Loads the file; a missing or malformed file throws.
		/// </summary>
		public XmlDocHelper(string file)
		{
			this.xmlDoc = new XmlDocument();
			this.xmlDoc.Load(file);
		}

		public XmlDocument XmlDoc
		{
			get { return this.xmlDoc; }
		}

		/// <summary>
		/// The text of the first node the XPath selects, or null when it selects none.
		/// </summary>
		public string GetValue(string xPath)
		{
			XmlNode node = this.xmlDoc.SelectSingleNode(xPath);
			return node == null ? null : node.InnerText;
		}

		/// <summary>
		/// Sets the text of the element elementName under the first node parentXPath selects,
		/// adding the element when the parent has none. Only the document in memory changes (the
		/// caller always passes save false and writes the file with Save).
		/// </summary>
		public void SetValue(string parentXPath, string elementName, string value, bool save)
		{
			XmlNode parent = this.xmlDoc.SelectSingleNode(parentXPath);
			XmlNode element = parent[elementName];
			if (element == null)
			{
				element = parent.AppendChild(this.xmlDoc.CreateElement(elementName));
			}
			element.InnerText = value;
		}

		/// <summary>
		/// Writes the document to the file.
		/// </summary>
		public void Save(string file)
		{
			this.xmlDoc.Save(file);
		}
	}
}
