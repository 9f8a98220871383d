#region Namespaces

using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Diagnostics.Eventing.Reader;
using System.Management;
using Primer.Exceptions;
using System.ServiceProcess;
using System.Security.Principal;
using System.Security.Permissions;
using System.Security;

#endregion

namespace Primer.Common
{
    /// <summary>
    /// Static Methods for working with TCP/IP
    /// </summary>
    public sealed class TCPIP
    {

        #region Nested Classes
        #region NetworkAvailabilityEnum Enum
        /// <summary>
        /// Values match the Availability codes WMI reports for Win32_NetworkAdapter; 3 means
        /// running at full power.
        /// </summary>
        public enum NetworkAvailabilityEnum : int
        {
            Other = 1,
            Unknown = 2,
            RunningFullPower = 3,
            Warning = 4,
            InTest = 5,
            NotApplicable = 6,
            PowerOff = 7,
            OffLine = 8,
            OffDuty = 9,
            Degraded = 10,
            NotInstalled = 11,
            InstallError = 12,
            PowerSaveUnknown = 13,
            PowerSaveLowPowerMode = 14,
            PowerSaveStandby = 15,
            PowerCycle = 16,
            PowerSaveWarning = 17
        }
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// This class contains only static members, hence constructor is made Private
        /// </summary>
        private TCPIP()
        {
        }
        #endregion
        #region Methods


        /// <summary>
        /// Gets IP Adress of a Network node
        /// </summary>
        /// <param name="hostName">Host Name of the Network Node</param>
        /// <returns>IP Address of the Machine</returns>
        public static string IPforHostName(string hostName)
        {
            // Returns only the first resolved address, which may be IPv6; an empty list throws
            // IndexOutOfRangeException.
            return Dns.GetHostEntry(hostName).AddressList[0].ToString();
        }

        public static string HostNameForIP(string IP)
        {
            // An IP string is resolved by reverse lookup; a host name is resolved and its
            // canonical name returned.
            return Dns.GetHostEntry(IP).HostName;
        }

        public static string LocalHostName()
        {
            return System.Environment.MachineName;
        }
        /// <summary>
        /// Method to check the network availability of the Host Computer
        /// </summary>
        /// <returns>Enumeration Result of Network Availability</returns>
        public static NetworkAvailabilityEnum GetNetworkAvailability()
        {
            // WMI query over every network adapter on the machine.
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter"))
            using (var adapters = searcher.Get())
            {
                foreach (var adapter in adapters)
                {
                    // The first adapter that reports an Availability is reported; adapters with
                    // none, such as virtual miniports, are passed over.
                    var availability = ((ManagementObject)adapter)["Availability"];
                    if (availability != null)
                    {
                        return (NetworkAvailabilityEnum)int.Parse(availability.ToString());
                    }
                }
            }
            // Reached only when WMI returns no adapter with an Availability.
            return NetworkAvailabilityEnum.Unknown;
        }

        public static string[] GetLocalHostIpAddresses()
        {
            // Includes every address the local host name resolves to, IPv6 as well as IPv4.
            IPAddress[] addressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            string[] ipAddressArray = new string[addressList.Length];
            int i = 0;
            foreach (IPAddress address in addressList)
            {
                ipAddressArray[i] = address.ToString();
                i++;
            }
            return ipAddressArray;
        }

        /// <summary>
        /// Method to Check that an IP Address is in Valid format.
        /// </summary>
        /// <param name="IPAddress">An IP Address</param>
        /// <returns>True if an IP Address is Valid</returns>
        /// <remarks>Valid Range for IP Address is  0.0.0.0 - 255.255.255.255</remarks>                
        public static bool IsValidIP(
                    string IPAddress)
        {
            const string regIsIPValid = @"^(25[0-5]|2[0-4]\d|[0-1]?\d?\d)(\.(25[0-5]|2[0-4]\d|[0-1]?\d?\d)){3}$";

            // Null or empty text is rejected before matching.
            if (IPAddress == null || IPAddress.Length == 0)
            {
                return false;
            }

            return Regex.IsMatch(IPAddress, regIsIPValid);
        }// IsValidIP

        /// <summary>
        /// Method to Break the Four Parts of the IP Address
        /// </summary>
        /// <param name="IPAddress">An IP Address</param>
        /// <returns>An array of Four Integers of Ip Address</returns>
        /// <remarks>Valid Range for IP Address is  0.0.0.0 - 255.255.255.255</remarks>        
        public static int[] IPAddressParts(string IPAddress)
        {
            if (IsValidIP(IPAddress))
            {
                string[] ipValues;
                ipValues = IPAddress.Split('.');

                return new int[4]{
                                     Convert.ToInt32(ipValues[0])
                                    ,Convert.ToInt32(ipValues[1])
                                    ,Convert.ToInt32(ipValues[2])
                                    ,Convert.ToInt32(ipValues[3])};
            }
            else
                return new int[4];
        }// IPAddressParts 

        #endregion
      }// End of TCP/IP
}
