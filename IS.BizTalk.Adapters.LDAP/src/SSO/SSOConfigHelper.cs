using System;
using Microsoft.BizTalk.SSOClient.Interop;
using IS.BizTalk.Adapters.LDAP.SSO;

namespace IS.BizTalk.Adapters.LDAP.SSO
{
    public static class SSOConfigHelper
    {
        private const int FLAG_LOCAL_MACHINE = 4;

        /// <summary>
        /// Identifier of the configuration stored in the SSO configuration store for an application.
        /// </summary>
        private static string identifierGUID = "ConfigProperties";
        /// <summary>
        /// Opens the store and reads the whole configuration on every call. Returns null when the
        /// property is not stored. Throws InvalidCastException if the stored value is not a string.
        /// </summary>
        public static  string Read(string appName, string propName)
        {
            try
            {
                // Create an instance of the SSOConfigStore object.
                SSOConfigStore config = new SSOConfigStore();
                // Create a class that implements IPropertyBag.
                ConfigurationPropertyBag pb = new ConfigurationPropertyBag();

                // Call the read method on SSOConfigStore to retrieve the configuration.
                // Defaults to LOCAL_MACHINE so GUID is not required
                config.GetConfigInfo(appName, identifierGUID, FLAG_LOCAL_MACHINE, pb);

                object val = null;
                pb.Read(propName, out val, 0);

                return (string)val;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                throw;
            }
        }

        public static void Write(String appName, string propName, string propValue)
        {
            try
            {
                // Create an instance of the SSOConfigStore object.
                SSOConfigStore config = new SSOConfigStore();
                // Create a class that implements IPropertyBag.
                ConfigurationPropertyBag pb = new ConfigurationPropertyBag();

                // Call the read method on SSOConfigStore to retrieve the configuration.
                // Defaults to LOCAL_MACHINE so GUID is not required
                config.GetConfigInfo(appName, identifierGUID, FLAG_LOCAL_MACHINE, pb);

                // Read-modify-write: all existing properties are loaded first so SetConfigInfo
                // writes them back alongside the changed one.
                object val = propValue;
				
				try
				{
					// Clears any existing value so the Add below does not throw on a duplicate
					// name. Errors here are ignored.
					pb.Remove(propName);
				}
				catch{}
                
                pb.Write(propName, ref val);

                // Call the set method to write the configuration to SSO store.
                config.SetConfigInfo(appName, identifierGUID, pb);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                // If reading or filling the bag fails, SetConfigInfo has not been called yet, so
                // nothing is written.
                throw;
            }
        }
    }
}
