using Microsoft.BizTalk.Adapter.Framework;
using System.Xml;
using System.DirectoryServices;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System;
using IS.BizTalk.Adapters.LDAP.Mgmt;


namespace IS.BizTalk.Adapters
{
    /// <summary>
    /// LDAPAdapterMgmt implements IAdapterInfo to publish the adapter
    /// metadata.
    /// This class defines the namespace, transport type, and the schema
    /// for adapter configuration.  This class provides a simple 
    /// mechanism by which Visual Studio .NET will discover adapter 
    /// support.
    /// </summary>
    public class LDAPAdapterMgmt : IAdapterInfo, IStaticAdapterConfig, IAdapterConfig, IAdapterConfigValidation
    {
        /// <summary>
        /// Specifies the namespace name of the adapter.
        /// </summary>
        private const string NS = "IS.BizTalk.Adapters.LDAP.Mgmt";

        /// <summary>
        /// Specifies the protocol name used by the adapter. This is the
        /// name that will appear in your send port properties in BizTalk
        /// Administration Console.
        /// </summary>
        private const string TRANSPORTTYPE = "ISLDAP";

        /// <summary>
        /// Constructor writes a trace entry.
        /// </summary>
        public LDAPAdapterMgmt()
        {
            Trace.WriteLine("LDAP: MGMT constructor");
        }

        /// <summary>
        /// This method retrieves the configuration XML Schema. The schema 
        /// defines the adapter settings.
        /// </summary>
        /// <param name="configType">
        /// The context of the configuration settings (handler or location).
        /// </param>
        /// <returns>A string containing the adapter configuration schema, or null if the context is not supported.</returns>
        public string GetConfigSchema(ConfigType configType)
        {
            string resourceName;
            // Any other config type has no schema and gets null.
            switch (configType)
            {
                case ConfigType.TransmitLocation:
                    resourceName = @"IS.BizTalk.Adapters.LDAP.Mgmt.SendPortSchema_v1_0.xsd";
                    return LoadConfigSchemaFromResourceManager(resourceName);

                case ConfigType.TransmitHandler:
                    resourceName = @"IS.BizTalk.Adapters.LDAP.Mgmt.TransmitHandler_v1_0.xsd";
                    return LoadConfigSchemaFromResourceManager(resourceName);
            }

            return null;
        }

        private string LoadConfigSchemaFromResourceManager(string resName)
        {
            Trace.WriteLine(string.Format("Loading schema from Resource Manager, resource={0}", resName));

            // for .Net resources (manifestresources) the names are relative to the resource folders and 
            // seperated with dots.
            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            // The name must match the embedded resource exactly. Otherwise the stream is null and
            // StreamReader throws ArgumentNullException.
            Stream res = thisAssembly.GetManifestResourceStream(resName);
            using (StreamReader sr = new StreamReader(res))
            {
                return sr.ReadToEnd();
            }
        }
        /// <summary>
        /// The GetSchema method retrieves service schema using the 
        /// appropriate transfer protocol.
        /// </summary>
        /// <param name="uri">The URL of the service.</param>
        /// <param name="namespaceName">The name space.</param>
        /// <param name="fileLocation">The name and path of the schema; always <b>null</b>.</param>
        /// <returns>This method returns <b>Result.Continue</b> because no schema is available.</returns>
        public Result GetSchema(string uri,
                                string namespaceName,
                                out string fileLocation)
        {
            fileLocation = null;

            return Result.Continue;
        }

        public string GetServiceOrganization(Microsoft.BizTalk.Component.Interop.IPropertyBag endPointConfiguration, string nodeIdentifier)
        {
            return null;
        }

        public string[] GetServiceDescription(string[] wsdlReferences)
        {
            return null;
        }

        /// <summary>
        /// The ValidateConfiguration method provides validation on a configuration
        /// string passed down from the Administration Console or Visual Studio
        /// adapter configuration files.
        /// </summary>
        /// <param name="configType">The context of the configuration.</param>
        /// <param name="configuration">String containing the adapter configuration.</param>
        /// <returns>The validated configuration string.</returns>
        public string ValidateConfiguration(ConfigType configType, string configuration)
        {
            // Receive settings pass through unchanged. Every type other than TransmitHandler is
            // validated as a transmit location.
            if (configType == ConfigType.ReceiveLocation || configType == ConfigType.ReceiveHandler)
                return configuration;
            else if (configType == ConfigType.TransmitHandler)
                return ValidateTransmitHandler(configuration);
            else
                return ValidateTransmitLocation(configuration);
        }

        public string ValidateTransmitLocation(string xmlInstance)
        {
            // Validate the XML...
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlInstance);

            // AuthenticationType(s)
            XmlNode authenticationType = doc.SelectSingleNode("LDAPProperties/AuthenticationType");
            if (authenticationType != null && !String.IsNullOrEmpty(authenticationType.InnerText.Trim()))
            {
                // validate
                try
                {
                    // Enum.Parse accepts comma-separated flag names such as "Secure, Sealing". The
                    // parsed value is discarded because only the parse success matters.
                    Enum.Parse(typeof(AuthenticationTypes), authenticationType.InnerText.Trim());
                     
                }
                catch (Exception ex)
                {
                    string exceptionMessage = string.Format("The provided AuthenticationsType string could not be parsed into a valid AuthenticationTypes flag. Provided value ='{0}'. \r\nSeparate each flag with ',' (comma). Valid values: {1}", authenticationType.InnerText.Trim(), string.Join(", ", Enum.GetNames(typeof(AuthenticationTypes))));
                    Trace.WriteLine(exceptionMessage);
                    throw new InvalidOperationException(exceptionMessage, ex);
                }
            }


            // XSLTFilePath
            XmlNode xsltFilePath = doc.SelectSingleNode("LDAPProperties/XSLTFilePath");
            if (xsltFilePath != null)
            {
                if ( !string.IsNullOrEmpty(xsltFilePath.InnerText) )
                {
                    // Existence is checked on the machine running the validation, which may differ
                    // from the host that runs the port.
                    if (!File.Exists(xsltFilePath.InnerText))
                        throw new InvalidOperationException(string.Format("Provided XSLT file does not exist '{0}.'", xsltFilePath.InnerText));

                }
            }

            XmlNode uri = doc.SelectSingleNode("LDAPProperties/uri");
            if (uri == null)
            {
                uri = doc.CreateElement("uri");
                doc.DocumentElement.AppendChild(uri);
            }
            uri.InnerText = string.Format("{0}://{1}", TRANSPORTTYPE, "RunTimeDeterminesActualURI");

            return doc.OuterXml;
        }

        public string ValidateTransmitHandler(string xmlInstance)
        {
            Trace.WriteLine("Entering ValidateTransmitHandler...");
            // Validate the XML...
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlInstance);

            // Both nodes must sit under a LicenseKey root, or they are treated as missing.
            XmlNode customerName = doc.SelectSingleNode("LicenseKey/CustomerName");
            XmlNode license = doc.SelectSingleNode("LicenseKey/Value");

            Trace.WriteLine(string.Format("CustomerName: {0}", customerName != null ? customerName.InnerText : string.Empty));

            if (license == null || String.IsNullOrEmpty(license.InnerText.Trim()))
            {
                throw new InvalidOperationException("License key not valid.");
            }

            if (customerName == null || String.IsNullOrEmpty(customerName.InnerText.Trim()))
            {
                throw new InvalidOperationException("Customer name not valid.");
            }

            string custNameString = customerName.InnerText.Trim();
            string licenseString = license.InnerText.Trim();
            Trace.WriteLine(string.Format("Contoso Connectors - LDAP Adapter license information. (Customer={0})", custNameString));

            // Product id 2 is BizTalkLDAPAdapter, so the key must carry "PQ0002".
            SerialKey result = SerialKeyVerification.VerifyKey(2, custNameString, licenseString);
            if (result.IsValid)
            {
                string licenseStatusMessage = "Contoso Connectors - LDAP Adapter licence is valid.";
                
                if (result.IsTrial)
                {
                    licenseStatusMessage += string.Format(" License is trial. (Expires: {0})", result.ExpirationDate.ToLocalTime());
                }
                Trace.WriteLine(licenseStatusMessage);
            }
            else
            {
                // Throwing here prevents the handler settings from being accepted.
                throw new InvalidValueException("Provided license information is invalid.");
            }

            return doc.OuterXml;
        }

        public string GetHelpString(ConfigType configType)
        {
            return string.Format("Licensed to: {0}.", "abc");
        }
    }
}
