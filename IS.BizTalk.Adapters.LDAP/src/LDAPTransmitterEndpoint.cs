/*
 * Sends BizTalk messages to a directory server and, on solicit-response ports, returns the
 * directory's reply as a new BizTalk message. BizTalk must call Open before ProcessMessage,
 * because Open stores the property namespace and handler property bag and reads the customer name
 * and license key that every Execute call uses. For each message, ProcessMessage first takes
 * connection settings from an SSO affiliate application if one is named. Otherwise it takes them
 * from the port's AdapterConfig XML, which GetAdapterConfigValue reads. Any non-empty context
 * properties in the adapter's property schema then override those settings before the message
 * stream is passed to an LDAP object. On success the AdapterConfig context property is blanked.
 */
using Primer.Common.ActiveDirectory;
using System;
using System.Linq;
using System.Xml;
using System.DirectoryServices;
using IS.BizTalk.Adapters.LDAP.SSO;

namespace IS.BizTalk.Adapters.LDAP
{
    class LDAPTransmitterEndpoint : AsyncTransmitterEndpoint
    {
        #region Attributes

        /// <summary>
        /// Part name that BuildResponseMessage uses when it adds the reply stream as the body part
        /// of the response message.
        /// </summary>
        private const string MESSAGE_BODY = "body";

        /// <summary>
        /// Set to the incoming message at the start of each ProcessMessage call; all later context
        /// reads in that call go through it.
        /// </summary>
        private Microsoft.BizTalk.Message.Interop.IBaseMessage solicitMsg = null;
        /// <summary>
        /// Captured from the transmitter in the constructor; BuildResponseMessage asks it for the
        /// message factory that creates replies.
        /// </summary>
        private Microsoft.BizTalk.TransportProxy.Interop.IBTTransportProxy transportProxy = null;

        AsyncTransmitter asyncTransmitter = null;

        /// <summary>
        /// Namespace under which the AdapterConfig context property is read and cleared; Open
        /// replaces this initial value with the namespace BizTalk passes in.
        /// </summary>
        private string propertyNamespace = "urn:schemas-galdavia-se:isldapadapter_v1.0";

        private  Microsoft.BizTalk.Component.Interop.IPropertyBag handlerPropertyBag;

        /// <summary>
        /// Both stay empty until Open runs, and both are passed unchanged to every LDAP Execute
        /// call.
        /// </summary>
        private string customerName = "";
        private string licenseKey = "";

        #endregion

        public LDAPTransmitterEndpoint(AsyncTransmitter asyncTransmitter)
            : base(asyncTransmitter)
        {
            System.Diagnostics.Trace.WriteLine("LDAPTransmitterEndpoint.Initializing");
            this.asyncTransmitter = asyncTransmitter;
            this.transportProxy = asyncTransmitter.TransportProxy;

            System.Diagnostics.Trace.WriteLine("LDAPTransmitterEndpoint.Initialize done");
        }



        public override void Open(EndpointParameters endpointParameters,
                                  Microsoft.BizTalk.Component.Interop.IPropertyBag handlerPropertyBag,
                                  string propertyNamespace)
        {
            this.propertyNamespace = propertyNamespace;
            this.handlerPropertyBag = handlerPropertyBag;

            XmlDocument configDom = ConfigProperties.ExtractConfigDomImpl(handlerPropertyBag, true);

            // Empty string is passed as the fallback value for both license settings.
            customerName = ConfigProperties.Extract(configDom, "/LicenseKey/CustomerName", String.Empty);
            licenseKey = ConfigProperties.Extract(configDom, "/LicenseKey/Value", String.Empty);
        }


        /// <summary>
        /// Called by BizTalk to process new message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        public override Microsoft.BizTalk.Message.Interop.IBaseMessage ProcessMessage(Microsoft.BizTalk.Message.Interop.IBaseMessage message, global::System.IO.Stream stream)
        {
            // Tracks the last step reached; the outer catch uses it as the message of the wrapping
            // exception, so a failure reports where it happened.
            string info = "init";
            try
            {
                System.Diagnostics.Trace.WriteLine("LDAPTransmitterEndpoint.ProcessMessage: Enter");

                Microsoft.BizTalk.Message.Interop.IBaseMessage responseMessage = null;
                solicitMsg = message;

                info = "Loading Adapter Configuration";
                //Read the Component Properties Configuration from the solicit Message
                String authenticationType = null;
                String userName = null;
                String password = null;
                String serverName = null;
                String serverPort = null;


                // Read for every message but used only on two-way ports, and only when the path is
                // non-empty.
                String XSLTFilePath = this.GetAdapterConfigValue(solicitMsg.Context, "XSLTFilePath", "LDAPProperties");
                info = "Loaded XSLTFilePath";

                var ssoApp = this.GetAdapterConfigValue(solicitMsg.Context, "SSOAffiliateApplicationName", "LDAPProperties");
                info = "Loaded SSOAffiliateApplicationName";

                // A name that is null, empty or only whitespace counts as absent, so for example "
                // " falls through to the port settings.
                if (!string.IsNullOrEmpty(ssoApp == null ? null : ssoApp.Trim()))
                {

                    System.Diagnostics.Trace.WriteLine(String.Format("Fetching connection info from SSO affiliate application: '{0}'.", ssoApp));

                    info = "Fetching connection info from SSO...";
                    // When SSO is used, all five connection settings come from the affiliate
                    // application and none are read from the port.
                    LDAPConfigFromSSO.SSOLDAPConfig ssoConfig = LDAPConfigFromSSO.GetLDAPConfig(ssoApp);

                    userName = ssoConfig.Username;
                    password = ssoConfig.Password;
                    serverName = ssoConfig.DSAServerName;
                    serverPort = ssoConfig.Port;
                    authenticationType = ssoConfig.AuthenticationType;
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Fetching connection info from port settings...");

                    info = "Fetching connection info from port...";
                    serverName = this.GetAdapterConfigValue(solicitMsg.Context, "DSAServerName", "LDAPProperties");
                    // Port credentials are read only when a server name is set; otherwise all five
                    // settings stay null unless the context supplies them.
                    if (!string.IsNullOrEmpty(serverName == null ? null : serverName.Trim()))
                    {
                        authenticationType = this.GetAdapterConfigValue(solicitMsg.Context, "AuthenticationType", "LDAPProperties");
                        userName = this.GetAdapterConfigValue(solicitMsg.Context, "UserName", "LDAPProperties");
                        password = this.GetAdapterConfigValue(solicitMsg.Context, "Password", "LDAPProperties");
                        serverName = this.GetAdapterConfigValue(solicitMsg.Context, "DSAServerName", "LDAPProperties");
                        serverPort = this.GetAdapterConfigValue(solicitMsg.Context, "Port", "LDAPProperties");
                    }
                }

                info = "Fetching connection info from context...";
                //Read the connection properties from context, will overwrite properties from port.
                System.Diagnostics.Trace.WriteLine("Fetching connection info from context...");

                // Context values win over SSO and port values; PropertyHelper assigns only when
                // the context value is non-empty, so absent properties keep the earlier value.
                string targetSchemaName = @"http://galdavia.se/BizTalk/Adapters/LDAP/PropertySchema/1.0";
                PropertyHelper(ref authenticationType, solicitMsg, "AuthenticationType", targetSchemaName);
                PropertyHelper(ref userName, solicitMsg, "UserName", targetSchemaName);
                PropertyHelper(ref password, solicitMsg, "Password", targetSchemaName);
                PropertyHelper(ref serverName, solicitMsg, "DSAServerName", targetSchemaName);
                PropertyHelper(ref serverPort, solicitMsg, "Port", targetSchemaName);

                System.Diagnostics.Trace.WriteLine("Fetching connection info from context done");
                info = "Fetched connection info...";

                try
                {
                    LDAP ldap = new LDAP();
                    
                    // With no server name from any source, ConnectionInfo is never assigned and
                    // Execute runs on the LDAP object as constructed.
                    if (!string.IsNullOrEmpty(serverName))
                    {
                        info = "DSA Server name is not null";
                        try
                        {
                            // Enum.Parse accepts a single name, comma-separated flag names such as
                            // "Secure, Sealing", or a number. A null value throws here, and so
                            // does a non-numeric port in int.Parse below. Any exception in this
                            // block is rethrown as an ArgumentException.
                            var authType = (AuthenticationTypes)Enum.Parse(typeof(AuthenticationTypes), authenticationType);
                            ldap.ConnectionInfo = new ConnectionInfo()
                            {
                                DSAServer = serverName,
                                DSAServerPort = int.Parse(serverPort),
                                AuthenticationType = authType,
                                UserName = userName,
                                Password = password
                            };

                            info = "Created connection info";
                        }

                        catch (Exception exOnParse)
                        {
                            var errMessage = String.Format("The provided AuthenticationsType string could not be parsed into a valid AuthenticationTypes flag. Provided value ='{0}'", authenticationType);

                            System.Diagnostics.Trace.WriteLine(errMessage);
                            throw new ArgumentException(errMessage, exOnParse);
                        }
                    }
                    info = "Fetching stream/Request from BizTalk...";
                    System.Diagnostics.Trace.WriteLine(info);

                    info = "Calling AD...";
                    System.Diagnostics.Trace.WriteLine(info);

                    // The BizTalk request stream is passed as is; the returned stream becomes the
                    // reply body and may be replaced by the XSLT output.
                    var response = ldap.Execute(customerName, licenseKey, stream);

                    info = "Response received from AD.";
                    System.Diagnostics.Trace.WriteLine(info);


                    //Check if One-Way or Solicit-Response
                    System.Diagnostics.Trace.WriteLine("Querying adapter for one way or two way usage..");
                    var twoWayProperty = new BTS.IsSolicitResponse();
                    
                    info = "Reading adapter config after response";
                    // Context.Read returns null when the property is missing, which Convert.ToBoolean
                    // takes as false: a port that does not write it is one-way.
                    Boolean twoWay = Convert.ToBoolean(message.Context.Read(twoWayProperty.Name.Name, twoWayProperty.Name.Namespace));
                    info = "Checked if two way";

                    if (twoWay)
                    {
                        // The transform runs only on two-way ports, so one-way sends ignore
                        // XSLTFilePath.
                        if (string.IsNullOrEmpty(XSLTFilePath) == false)
                        {
                             System.Diagnostics.Trace.WriteLine("XSLT File provided, applying transformation.");
                             info = "XSLT File provided, applying transformation.";
                             response = ldap.Transform(response, XSLTFilePath);
                        }

                        System.Diagnostics.Trace.WriteLine("Creating the response...");
                        info = "Creating the response...";
                        // BuildResponseMessage returns null for a null stream, so a two-way call
                        // can still end with no response message.
                        responseMessage = BuildResponseMessage(response);

                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine("One-Way operation... Nothing to return, setting responsemessage=null.");
                        info = "One-Way operation... Nothing to return, setting responsemessage=null.";
                        responseMessage = null;
                    }
                  
                    System.Diagnostics.Trace.WriteLine("Cleaning... Clearing adapterconfig");
                    // Runs only when the LDAP call and response building succeed;
                    // ClearAdapterConfig traces its own failures instead of throwing them.
                    this.ClearAdapterConfig(solicitMsg.Context);
                    info = "Done in LDAP adapter.";
                    System.Diagnostics.Trace.WriteLine("Done in LDAP adapter.");
                }
                catch (Exception ex)
                {
                    // Logs and rethrows unchanged, so the outer catch then wraps the same
                    // exception with the current step text.
                    System.Diagnostics.Trace.WriteLine(ex.Message + ex.StackTrace);
                    throw;
                }

                // Clears the local copy of the password before returning.
                password = null;
                
                return responseMessage;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("LDAP - ProcessMessage - {1}: {0}", ex.ToString(), info));
                // The original exception is kept as the inner exception; the outer message is only
                // the step text, such as "Calling AD...".
                throw new Exception(info, ex);
            }
        }

        /// <summary>
        /// Returns a mesage to BizTalk
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private Microsoft.BizTalk.Message.Interop.IBaseMessage BuildResponseMessage(System.IO.Stream stream)
        {
            System.Diagnostics.Trace.WriteLine("BuildResponse...");

            // A null stream means there is no reply, and BizTalk receives a null message.
            if (stream == null) return null;

            // Rewinds so BizTalk reads the body from its start. Setting Position throws if the
            // stream is not seekable.
            stream.Position = 0;
            Microsoft.BizTalk.Message.Interop.IBaseMessage baseMessage = null;
            Microsoft.BizTalk.Message.Interop.IBaseMessageFactory msgFactory = this.transportProxy.GetMessageFactory();
            baseMessage = msgFactory.CreateMessage();

            Microsoft.BizTalk.Message.Interop.IBaseMessagePart msgPart = msgFactory.CreateMessagePart();

            msgPart.Data = stream;
            // The final argument marks this part as the message body.
            baseMessage.AddPart(MESSAGE_BODY, msgPart, true);

            System.Diagnostics.Trace.WriteLine("...BuildResponse - Done");
            return baseMessage;
        }

        /// <summary>
        /// Helper to set strings
        /// </summary>
        /// <param name="property"></param>
        /// <param name="msg"></param>
        /// <param name="key"></param>
        /// <param name="targetNameSpace"></param>
        private static void PropertyHelper(ref string property, Microsoft.BizTalk.Message.Interop.IBaseMessage msg, string key, string targetNameSpace)
        {
            // Formatting with "{0}" turns a null read into an empty string, so missing and empty
            // properties are both skipped. A non-string value such as the integer 389 is stored as
            // "389".
            if (!string.IsNullOrEmpty(string.Format("{0}", msg.Context.Read(key, targetNameSpace))))
            {
                property = msg.Context.Read(key, targetNameSpace).ToString();
            }
        }

        /// <summary>
        /// Helper to set bools.
        /// </summary>
        /// <param name="property"></param>
        /// <param name="msg"></param>
        /// <param name="key"></param>
        /// <param name="targetNameSpace"></param>
        private static void PropertyHelper(ref bool property, Microsoft.BizTalk.Message.Interop.IBaseMessage msg, string key, string targetNameSpace)
        {
            // Boolean.Parse accepts "true" or "false" in any letter case and throws on other text,
            // such as "1".
            if (!string.IsNullOrEmpty(string.Format("{0}", msg.Context.Read(key, targetNameSpace))))
            {
                property = Boolean.Parse(msg.Context.Read(key, targetNameSpace).ToString());
            }
        }



        /// <summary>
        /// Reads an xml string from BizTalk context and returns requestet parameter
        /// </summary>
        /// <param name="propBag"></param>
        /// <param name="propname"></param>
        /// <param name="parentNodeName"></param>
        /// <returns></returns>
        public string GetAdapterConfigValue(Microsoft.BizTalk.Message.Interop.IBasePropertyBag propBag, String propname, string parentNodeName)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine(String.Format("GetAdapterConfigValue: '{0}', number of properties loaded: '{1}'", propname, propBag.CountProperties));

                // AdapterConfig holds the port configuration as an XML string in the message
                // context, under the namespace stored by Open.
                string config = (string)propBag.Read("AdapterConfig", this.propertyNamespace);

                // A missing AdapterConfig gives null. A present config without the requested
                // element gives an empty string instead, because of the XPath string() call below.
                if (config == null)
                {
                    System.Diagnostics.Trace.WriteLine("GetAdapterConfigValue: config == null");
                    return null;
                }

                // A null XmlResolver keeps the reader from resolving external resources referenced
                // by the config XML.
                System.Xml.XPath.XPathDocument doc = new System.Xml.XPath.XPathDocument(System.Xml.XmlReader.Create(new System.IO.StringReader(config), new System.Xml.XmlReaderSettings { XmlResolver = null }));
                System.Xml.XPath.XPathNavigator nav = doc.CreateNavigator();
                // For example, parent "LDAPProperties" and name "Port" give
                // string(/LDAPProperties/Port), which returns that element's text, or "" when no
                // such element exists.
                string xpath = string.Format("string(/{0}/{1})", parentNodeName, propname);
                string value = (string)nav.Evaluate(xpath);
                // Password values are masked in the trace. Only null would show as "null", but
                // string() never returns null, so a password always shows as asterisks.
                if (propname == "Password")
                {
                    System.Diagnostics.Trace.WriteLine(String.Format("GetAdapterConfigValue Parent='{0}' Name='{1}', Value='{2}'", parentNodeName, propname, value == null ? "null" : "*****"));
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine(String.Format("GetAdapterConfigValue Parent='{0}' Name='{1}', Value='{2}'", parentNodeName, propname, value));
                }
                return value;
            }
            catch (Exception ex)
            {
                string message = string.Format("Failed to read property from property bag with name: '{0}'", propname);

                System.Diagnostics.Trace.WriteLine(message);

                // Any failure, including malformed config XML, is rethrown with the property name
                // in the message and the original exception as the inner exception.
                throw new Exception(message, ex);
            }
        }

        /// <summary>
        /// Clears any adapter config that may exist in context.
        /// </summary>
        /// <param name="propBag"></param>
        public void ClearAdapterConfig(Microsoft.BizTalk.Message.Interop.IBasePropertyBag propBag)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("ClearAdapterConfig: Clearing propertybag from AdapterConfig");
                // Overwrites the property with an empty string rather than removing it; a failure
                // is only traced, so cleanup never fails a message that was already processed.
                propBag.Write("AdapterConfig", this.propertyNamespace, string.Empty);

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("Failed to clear adapter config from message. Exception: {0}", ex.Message));

            }
        }

    }
}
