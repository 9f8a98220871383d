/*
 * Looks up this machine's host name and addresses, and checks IPv4 validation and the split into
 * four numeric parts.
 */
using System.Linq;
using System.Net;
using Primer.Common;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Host name and address lookups of this machine, and the IPv4 checks.
    /// </summary>
    public class PrimerTCPIPTests
    {
        [Fact]
        public void LocalHostIsLookedUp()
        {
            string[] addresses = TCPIP.GetLocalHostIpAddresses();
            Assert.NotEmpty(addresses);
            // The address resolved from the machine's own host name has to be one of the local
            // addresses.
            Assert.Contains(TCPIP.IPforHostName(Dns.GetHostName()), addresses);
            Assert.False(string.IsNullOrEmpty(TCPIP.HostNameForIP("127.0.0.1")));
        }

        /// <summary>
        /// Each part must lie in 0 to 255, so 255 is the upper edge and 256 is refused; null counts
        /// as invalid rather than throwing.
        /// </summary>
        [Theory]
        [InlineData("255.255.255.255", true)]
        [InlineData("256.1.1.1", false)]
        [InlineData(null, false)]
        public void IPv4IsChecked(string address, bool valid)
        {
            Assert.Equal(valid, TCPIP.IsValidIP(address));
        }

        [Fact]
        public void IPv4IsSplitIntoItsParts()
        {
            Assert.Equal(new[] { 192, 168, 1, 10 }, TCPIP.IPAddressParts("192.168.1.10"));
            // An address that fails validation, here with 300 as its first part, gives four zeros
            // rather than an exception.
            Assert.Equal(new int[4], TCPIP.IPAddressParts("300.1.1.1"));
        }
    }
}
