/*
 * Loads the LDAP runtime adapter through the host with a handler configuration, opens a
 * transmitter endpoint on it, and sends a request to see where the connection settings come from
 * and which step fails. Settings come from the port configuration, or from a file-backed SSO store
 * chosen by an environment variable when an SSO application is named. A context Port value can
 * then replace the port. The last test installs the event log source and rolls it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using BizTalkHost;
using IS.BizTalk.Adapters.LDAP;
using IS.BizTalk.Adapters.LDAP.SSO;
using Microsoft.BizTalk.SSOClient.Interop;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The runtime adapter loaded and sent a message by the host stand-in, as BizTalk does it.
    /// </summary>
    public class RuntimeAdapterTests
    {
        /// <summary>
        /// A handler configuration with a customer name and a licence value, which the endpoint
        /// should carry as given.
        /// </summary>
        private const string HANDLER = "<LicenseKey><CustomerName>Customer</CustomerName><Value>QUJDRA==:RUZHSA==</Value></LicenseKey>";
        private const string REQUEST = "<Request><Batches guid='6f9619ff-8b86-d011-b42d-00cf4fc964ff'><Batch guid='0c9d7a8e-3f5b-4c1e-9a3d-2b7e5f1a4c6d'/></Batches></Request>";

        /// <summary>
        /// Creates the internal transmitter endpoint type by name and opens it with the adapter's
        /// handler properties. The request processing tests reuse it.
        /// </summary>
        internal static object Endpoint(LDAPAdapter adapter)
        {
            object endpoint = Activator.CreateInstance(typeof(LDAPAdapter).Assembly.GetType("IS.BizTalk.Adapters.LDAP.LDAPTransmitterEndpoint"), adapter);
            ((AsyncTransmitterEndpoint)endpoint).Open(new EndpointParameters("ISLDAP://RunTimeDeterminesActualURI"), adapter.HandlerPropertyBag, Host.ADAPTER_NAMESPACE);
            return endpoint;
        }

        private static string Field(object endpoint, string name)
        {
            // Reads a private instance field of the endpoint.
            return (string)endpoint.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(endpoint);
        }

        /// <summary>
        /// A handler without the licence elements leaves customer name and licence as empty strings
        /// rather than null.
        /// </summary>
        [Theory]
        [InlineData(HANDLER, "Customer", "QUJDRA==:RUZHSA==")]
        [InlineData("<Other/>", "", "")]
        public void HandlerConfigIsLoadedAndTheEndpointOpensWithItsLicence(string handler, string customerName, string licenseKey)
        {
            LDAPAdapter adapter = new Host().Load(handler);

            // CustomerName is read from the type, so it holds the value from the most recently
            // loaded handler.
            Assert.Equal(customerName, LDAPAdapterProperties.CustomerName);
            object endpoint = Endpoint(adapter);
            Assert.Equal(customerName, Field(endpoint, "customerName"));
            Assert.Equal(licenseKey, Field(endpoint, "licenseKey"));
        }

        /// <summary>
        /// The third case names the SSO application with an empty server and port, so the server
        /// name and the port "x" come from the store.
        /// </summary>
        private static string Port(string serverName, string port, string ssoApplication)
        {
            return string.Format("<LDAPProperties><DSAServerName>{0}</DSAServerName><Port>{1}</Port><AuthenticationType>None</AuthenticationType>"
                + "<UserName>reader</UserName><Password>secret</Password><SSOAffiliateApplicationName>{2}</SSOAffiliateApplicationName></LDAPProperties>",
                serverName, port, ssoApplication);
        }

        /// <summary>
        /// A port of "x" fails the parse of the connection settings, so the step reached tells
        /// where the port came from; a valid one leads on to the licence check, which refuses.
        /// </summary>
        [Theory]
        [InlineData("127.0.0.1", "x", "", "", "DSA Server name is not null")]
        [InlineData("127.0.0.1", "x", "", "389", "Calling AD...")]
        [InlineData("", "", "LDAPApp", "", "DSA Server name is not null")]
        public void ConnectionSettingsComeFromPortOrSsoThenContextAndTheLicenceRefuses(string serverName, string port, string ssoApplication, string contextPort, string step)
        {
            string store = Path.GetTempFileName();
            // The store setting is saved and restored, so the environment is unchanged for other
            // tests.
            string storeSetting = Environment.GetEnvironmentVariable(SSOConfigStore.STORE_SETTING);
            try
            {
                File.WriteAllText(store, "<SSOStore><Application name='LDAPApp' identifier='ConfigProperties'><Field name='UserName'/><Field name='Password'/>"
                    + "<Field name='DSAServerName'/><Field name='Port'/><Field name='AuthenticationType'/></Application></SSOStore>");
                // Points the SSO helper at this file, then writes the values, with "x" as the
                // port.
                Environment.SetEnvironmentVariable(SSOConfigStore.STORE_SETTING, store);
                SSOConfigHelper.Write("LDAPApp", "DSAServerName", "127.0.0.1");
                SSOConfigHelper.Write("LDAPApp", "Port", "x");
                SSOConfigHelper.Write("LDAPApp", "AuthenticationType", "None");

                Host host = new Host();
                // An empty context port keeps the configured one. In the second case "389"
                // replaces the bad port, so parsing passes and the licence check is reached.
                Dictionary<string, string> context = new Dictionary<string, string> { { "Port", contextPort } };
                Outcome outcome = host.Send(host.Load(HANDLER), host.Validate(Microsoft.BizTalk.Adapter.Framework.ConfigType.TransmitLocation, Port(serverName, port, ssoApplication)),
                    new MemoryStream(Encoding.UTF8.GetBytes(REQUEST)), true, context);

                Assert.Null(outcome.Response);
                Assert.Equal(step, outcome.Error.Message);
                // Reaching the licence step shows in the inner exception's stack trace, while an
                // earlier failure carries an ArgumentException.
                if (step == "Calling AD...")
                    Assert.Contains("SerialKeyVerification.VerifyKey", outcome.Error.InnerException.StackTrace);
                else
                    Assert.IsType<ArgumentException>(outcome.Error.InnerException);
            }
            finally
            {
                Environment.SetEnvironmentVariable(SSOConfigStore.STORE_SETTING, storeSetting);
                File.Delete(store);
            }
        }

        [Fact]
        public void InstallerCreatesAndRollbackDeletesTheEventSource()
        {
            EventLogSourceInstaller installer = new EventLogSourceInstaller();
            IDictionary state = new Hashtable();

            // Install and Rollback are given the same state dictionary, which links the rollback
            // to what the install recorded.
            installer.Install(state);
            Assert.True(EventLog.SourceExists(LogHelper.EVENTSOURCE));
            installer.Rollback(state);
            Assert.False(EventLog.SourceExists(LogHelper.EVENTSOURCE));
        }
    }
}
