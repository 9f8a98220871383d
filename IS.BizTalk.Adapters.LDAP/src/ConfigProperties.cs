using System;
using System.Xml;
using Microsoft.BizTalk.Component.Interop;

namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// Reads an adapter configuration: the XML document BizTalk keeps in a property bag under
    /// "AdapterConfig".
    /// </summary>
    public abstract class ConfigProperties
    {
        private const string ADAPTERCONFIG = "AdapterConfig";

        /// <summary>
        /// The configuration document, or null when the bag holds none.
        /// </summary>
        public static XmlDocument IfExistsExtractConfigDom(IPropertyBag configPropertyBag)
        {
            return ExtractConfigDomImpl(configPropertyBag, false);
        }

        /// <summary>
        /// The configuration document; a missing one gives null, or throws when it is required.
        /// </summary>
        public static XmlDocument ExtractConfigDomImpl(IPropertyBag configPropertyBag, bool required)
        {
            object adapterConfig = null;
            configPropertyBag.Read(ADAPTERCONFIG, out adapterConfig, 0);

            if (adapterConfig == null)
            {
                if (required)
                    throw new InvalidOperationException("The adapter configuration is missing: the property bag holds no 'AdapterConfig'.");
                return null;
            }

            XmlDocument configDom = new XmlDocument();
            configDom.LoadXml((string)adapterConfig);
            return configDom;
        }

        /// <summary>
        /// The text of the node at xpath, or alternative when there is no such node.
        /// </summary>
        public static string Extract(XmlDocument document, string xpath, string alternative)
        {
            XmlNode node = document.SelectSingleNode(xpath);
            return node == null ? alternative : node.InnerText;
        }
    }
}
