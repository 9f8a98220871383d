/*
 * Reads an application's LDAP connection settings from the SSO configuration store and returns
 * them as a struct. It makes one SSOConfigHelper.Read call per property. The authentication type
 * is checked against System.DirectoryServices.AuthenticationTypes but stored as the raw string.
 * Any failure is traced and rethrown to the caller.
 */
using System;
using System.Linq;
using System.DirectoryServices;
using IS.BizTalk.Adapters.LDAP;

namespace IS.BizTalk.Adapters.LDAP.SSO
{
    public static class LDAPConfigFromSSO
    {
        public struct SSOLDAPConfig
        {
            public string Username;
            public string Password;
            public string DSAServerName;
            /// <summary>
            /// Kept as text, and no numeric check is made here.
            /// </summary>
            public string Port;
            public string AuthenticationType;
        }

        public static SSOLDAPConfig GetLDAPConfig(string appName)
        {
            SSOLDAPConfig mySSOConfig = new SSOLDAPConfig();

            try
            {
                mySSOConfig.Username = SSOConfigHelper.Read(appName, "UserName");
                mySSOConfig.Password = SSOConfigHelper.Read(appName, "Password");
                mySSOConfig.DSAServerName = SSOConfigHelper.Read(appName, "DSAServerName");
                mySSOConfig.Port = SSOConfigHelper.Read(appName, "Port");
                string AuthenticationType = SSOConfigHelper.Read(appName, "AuthenticationType");
                mySSOConfig.AuthenticationType = AuthenticationType;

                //Validate AuthenticationType if it can be parsed into an valid AuthenticationTypes flag, [AuthenticationTypes: http://msdn.microsoft.com/en-us/library/system.directoryservices.authenticationtypes.aspx]
                try
                {
                    // Enum.Parse accepts comma-separated flag names such as "Secure, Sealing". The
                    // parsed value is discarded, because only the exception matters. A property
                    // missing from the store reads as null, so it also lands in the catch.
                    Enum.Parse(typeof(AuthenticationTypes), AuthenticationType);
                }
                catch (Exception ex)
                {
                    string errMsg = string.Format("The provided AuthenticationsType string could not be parsed into a valid AuthenticationTypes flag. Provided value ='{0}'. \r\nSeparate each flag with ',' (comma). Valid values: {1}",
                                                   AuthenticationType, string.Join(", ", Enum.GetNames(typeof(AuthenticationTypes))));
                    System.Diagnostics.Trace.Write(errMsg);
                    throw new InvalidOperationException(errMsg, ex);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
                // A bare rethrow keeps the original stack. The InvalidOperationException from
                // validation passes through here too, so its message is traced twice.
                throw;
            }

            return mySSOConfig;
        }

    }
}
