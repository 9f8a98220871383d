/*
 * Groups an authentication type, user name, password, DSAServer and DSAServer port into one value
 * type that is copied on assignment.
 */
using System.DirectoryServices;

namespace Primer.Common.ActiveDirectory
{ 
    public struct ConnectionInfo
    {
        public AuthenticationTypes AuthenticationType { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DSAServer { get; set; }
        public int DSAServerPort { get; set; }
    }
}
