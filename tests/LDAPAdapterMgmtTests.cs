/*
 * Tests the adapter's design-time management object through GetConfigSchema and
 * ValidateConfiguration for the configuration kinds it handles. The send-location and send-handler
 * schemas must compile as XML Schema and declare the expected root element. Receive-location
 * configuration has no schema and comes back unchanged. A valid send-location configuration comes
 * back with a uri element. Bad authentication values, a missing XSLT file, a handler configuration
 * lacking its key or customer name, or a key that fails the licence check are all refused with an
 * exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using IS.BizTalk.Adapters;
using Microsoft.BizTalk.Adapter.Framework;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The design-time part, called the way BizTalk's administration tools call it.
    /// </summary>
    public class LDAPAdapterMgmtTests
    {
        /// <summary>
        /// xunit builds a new test class instance for each test, so every test works on its own
        /// LDAPAdapterMgmt.
        /// </summary>
        private readonly LDAPAdapterMgmt mgmt = new LDAPAdapterMgmt();

        [Theory]
        [InlineData(ConfigType.TransmitLocation, "LDAPProperties")]
        [InlineData(ConfigType.TransmitHandler, "LicenseKey")]
        public void ConfigSchemaLoadsAsXmlSchema(ConfigType configType, string rootElement)
        {
            string xsd = mgmt.GetConfigSchema(configType);

            // A null validation handler makes a malformed schema throw here, and GlobalElements
            // stays empty until Compile has run.
            XmlSchema schema = XmlSchema.Read(new StringReader(xsd), null);
            XmlSchemaSet set = new XmlSchemaSet();
            set.Add(schema);
            set.Compile();
            // The name has no namespace, so this passes only when the root element is declared
            // without a target namespace.
            Assert.Contains(new XmlQualifiedName(rootElement), set.GlobalElements.Names.Cast<XmlQualifiedName>());
        }

        [Fact]
        public void ReceiveConfigsHaveNoSchemaAndPassUnchanged()
        {
            Assert.Null(mgmt.GetConfigSchema(ConfigType.ReceiveLocation));
            Assert.Equal("<anything/>", mgmt.ValidateConfiguration(ConfigType.ReceiveLocation, "<anything/>"));
        }

        [Fact]
        public void ValidSendPortConfigGetsItsUri()
        {
            // AuthenticationType holds comma-separated names. An empty XSLTFilePath is accepted,
            // so an empty path is not checked for existence.
            string result = mgmt.ValidateConfiguration(ConfigType.TransmitLocation,
                "<LDAPProperties><DSAServerName>dc</DSAServerName><AuthenticationType>Secure, Sealing</AuthenticationType><XSLTFilePath/></LDAPProperties>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(result);
            // The uri is a fixed text that does not depend on the server name, and the other
            // elements pass through.
            Assert.Equal("ISLDAP://RunTimeDeterminesActualURI", doc.SelectSingleNode("LDAPProperties/uri").InnerText);
            Assert.Equal("dc", doc.SelectSingleNode("LDAPProperties/DSAServerName").InnerText);
        }

        [Fact]
        public void SendPortConfigWithBadValuesIsRefused()
        {
            InvalidOperationException authentication = Assert.Throws<InvalidOperationException>(() =>
                mgmt.ValidateConfiguration(ConfigType.TransmitLocation, "<LDAPProperties><AuthenticationType>Secure, Nonsense</AuthenticationType></LDAPProperties>"));
            // Only the start and the quoted value are asserted, so the rest of the message can
            // change without failing the test.
            Assert.StartsWith("The provided AuthenticationsType string could not be parsed", authentication.Message);
            Assert.Contains("Provided value ='Secure, Nonsense'", authentication.Message);

            // A fresh GUID name in the temp folder gives a path that cannot exist.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xslt");
            InvalidOperationException xslt = Assert.Throws<InvalidOperationException>(() =>
                mgmt.ValidateConfiguration(ConfigType.TransmitLocation, "<LDAPProperties><XSLTFilePath>" + missing + "</XSLTFilePath></LDAPProperties>"));
            // The expected text must match exactly, including the period inside the quotes.
            Assert.Equal(string.Format("Provided XSLT file does not exist '{0}.'", missing), xslt.Message);
        }

        [Theory]
        [InlineData("<LicenseKey><CustomerName>Customer</CustomerName></LicenseKey>", "License key not valid.")]
        [InlineData("<LicenseKey><Value>KEY</Value></LicenseKey>", "Customer name not valid.")]
        public void HandlerConfigWithoutKeyOrCustomerIsRefused(string config, string message)
        {
            // Each row omits one of the two elements, and the message names the one that is
            // missing.
            InvalidOperationException ex = Assert.Throws<InvalidOperationException>(() => mgmt.ValidateConfiguration(ConfigType.TransmitHandler, config));
            Assert.Equal(message, ex.Message);
        }

        [Fact]
        public void HandlerConfigWithAKeyIsRefusedByTheLicenceCheck()
        {
            // The check's key material is a placeholder: every key is refused, here by the
            // RSA check itself throwing before the key is read.
            Exception ex = Record.Exception(() => mgmt.ValidateConfiguration(ConfigType.TransmitHandler,
                "<LicenseKey><CustomerName>Customer</CustomerName><Value>QUJDRA==:RUZHSA==</Value></LicenseKey>"));
            // Any exception other than InvalidOperationException passes, which tells the licence
            // check's failure apart from the missing-field refusals above.
            Assert.NotNull(ex);
            Assert.IsNotType<InvalidOperationException>(ex);
        }
    }
}
