/*
 * Declares a Server type that holds no state and whose only member is an empty public constructor.
 */
using Microsoft.Win32;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Diagnostics.Eventing.Reader;
using System.Management;
using Primer.Exceptions;
using System.ServiceProcess;

namespace Primer.Common
{
    public class Server
    {
        public Server()
        {
        }
    }
}
