#region Namespaces

using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Diagnostics.Eventing.Reader;
using System.Management;
using Primer.Exceptions;
using System.ServiceProcess;
using System.Data;
using System.Security.Principal;
using System.Security.Permissions;
using System.Security;

#endregion

namespace Primer.Common
{
    /// <summary>
    /// Static Methods for working with Windows Registry Access
    /// </summary>
    public sealed class Registry
    {
        #region Constructors
        /// <summary>
        /// Only static members; the private constructor blocks instances.
        /// </summary>
        private Registry()
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Method to get the Parent Key for the Hive specified
        /// </summary>
        /// <param name="Hive">The Hive we need to get the Parent Key</param>
        /// <returns>The Registry Key for the Hive Specified</returns>
        private static RegistryKey Parent(RegistryHive Hive)
        {
            // Maps each RegistryHive to the matching static root key; any other value falls
            // through and yields null, so callers dereferencing the result throw
            // NullReferenceException.
            if (Hive == RegistryHive.ClassesRoot)
            {
                return Microsoft.Win32.Registry.ClassesRoot;
            }
            else if (Hive == RegistryHive.CurrentConfig)
            {
                return Microsoft.Win32.Registry.CurrentConfig;
            }
            else if (Hive == RegistryHive.CurrentUser)
            {
                return Microsoft.Win32.Registry.CurrentUser;
            }
            else if (Hive == RegistryHive.LocalMachine)
            {
                return Microsoft.Win32.Registry.LocalMachine;
            }
            else if (Hive == RegistryHive.PerformanceData)
            {
                return Microsoft.Win32.Registry.PerformanceData;
            }
            else if (Hive == RegistryHive.Users)
            {
                return Microsoft.Win32.Registry.Users;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets a Registry Value
        /// </summary>
        /// <param name="registryHive">Registry Hive to get Value from</param>
        /// <param name="subKey">Sub-Key to retrieve value from</param>
        /// <param name="Name">Value name to get</param>
        /// <returns></returns>
        public static object GetValue(RegistryHive registryHive, string subKey, string Name)
        {
            // Opened read-only; a missing subkey gives null and the method returns null, the same
            // result as a missing value name.
            RegistryKey key = Parent(registryHive).OpenSubKey(subKey, false);

            if (key != null)
            {
                // Returns null when the key exists but has no value of this name.
                using (key)
                {
                    return key.GetValue(Name);
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// This Method is used to Write a Registry Value to Registry
        /// </summary>
        /// <param name="registryHive">Registry Hive to write to</param>
        /// <param name="subKey">Sub-Key to write to</param>
        /// <param name="valueName">Name of the Value to write</param>
        /// <param name="value">Value to Write</param>
        /// <remarks>This Method is Frameworks Independent</remarks>
        public static void SetValue(RegistryHive registryHive, string subKey, string valueName, object value)
        {
            // Opened writable so SetValue can succeed; a missing subkey is created rather than
            // treated as an error.
            RegistryKey key = Parent(registryHive).OpenSubKey(subKey, true);

            if (key == null)
            {
                // CreateSubKey creates every missing level of the path and returns it writable.
                key = Registry.CreateSubKey(registryHive, subKey);
            }

            // The registry value kind is inferred from the runtime type of value.
            using (key)
            {
                key.SetValue(valueName, value);
            }
        }

        public static void DeleteSubKey(RegistryHive registryHive, string subKey, bool throwErrorOnMissingSubKey)
        {
            // With throwErrorOnMissingSubKey false a missing subkey is ignored; DeleteSubKey still
            // fails when the key has child keys.
            Parent(registryHive).DeleteSubKey(subKey, throwErrorOnMissingSubKey);
        }

        public static void DeleteSubKeyTree(RegistryHive registryHive, string subKey)
        {
            // Removes the key together with all of its child keys.
            Parent(registryHive).DeleteSubKeyTree(subKey);
        }

        public static RegistryKey CreateSubKey(RegistryHive registryHive, string subKey)
        {
            return Parent(registryHive).CreateSubKey(subKey);
        }
        #endregion
      }/// End of Registry Class
}
