#region Namespaces

using System;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Management;
using Primer.Exceptions;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Security.Permissions;
using System.Security;
using System.DirectoryServices;

using System.Threading;

#endregion

namespace Primer.Common
{
    /// <summary>
    /// Summary description for Security.
    /// </summary>
    [Serializable]
    public sealed class Security
    {
        /// <summary>
        /// Used to turn the logon token into one a WindowsIdentity can impersonate.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern bool DuplicateToken(IntPtr ExistingTokenHandle, int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);

        // Declare signature for Win32 LogonUser.
        [DllImport("advapi32.dll", SetLastError = true)]
         private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
            int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("Kernel32.dll")]
        private static extern int GetLastError();

        [DllImport("Kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);
        /// <summary>
        /// Shared by all threads; each RunAs call replaces the previous context, so only the latest
        /// one can be reverted.
        /// </summary>
        private static WindowsImpersonationContext windowsImpersonationContext;

        #region Enums
        /// <summary>
        /// NetworkCleartext logon checks the password without caching credentials.
        /// </summary>
        private enum LogonEnum : int     //Logon types
        {
            // This logon type is intended for high performance servers to authenticate plaintext passwords.
            // The LogonUser function does not cache credentials for this logon type.
            NetworkCleartext = 8,//for NT 3.50 and greater
        }
        /// <summary>
        /// Passed to LogonUser as the logon provider argument.
        /// </summary>
        private enum WindowsVersionEnum : int  //Windows version
        {
            WindowsDefault = 0,
            WindowsNT35 = 1, //Windows NT 3.5
            WindowsNT40 = 2, //windows NT 4.0
            WindowsNT50 = 3  //Windows NT 5.0
        }
        #endregion

        #region Constructors

        private Security()
        {
        }
        #endregion

        /// <summary>
        /// Obtain Validated Authentication Token from Windows Security Server
        /// </summary>
        /// <param name="userName">Valid Windows Username</param>
        /// <param name="windowsDomain">Windows Domain</param>
        /// <param name="password">Valid Password for Windows User</param>
        /// <returns>WindowsIdentity</returns>
        [SecurityPermission(SecurityAction.Demand, ControlPrincipal = true, UnmanagedCode = true)]
        private static WindowsIdentity GetWindowsIdentity(string userName, string windowsDomain, string password)
        {
            IntPtr tokenHandle = IntPtr.Zero;

            // On failure the Win32 error code is appended to the message so the cause can be read
            // from the exception.
            if (!LogonUser(userName, windowsDomain, password,
                     Convert.ToInt32(LogonEnum.NetworkCleartext), Convert.ToInt32(WindowsVersionEnum.WindowsNT40), ref tokenHandle))
            {
                throw new PException(Convert.ToInt32(ErrorEnum.ImpersonationFailed), "Impersonation failed. Error: " + GetLastError().ToString());
            }
            // Level 2 is SecurityImpersonation; the duplicate is written back over the same handle
            // variable. The identity keeps its own copy of the token, so both handles are closed.
            IntPtr logonTokenHandle = tokenHandle;
            DuplicateToken(tokenHandle, 2, ref tokenHandle);
            WindowsIdentity identity = new WindowsIdentity(tokenHandle);
            CloseHandle(tokenHandle);
            if (logonTokenHandle != tokenHandle)
            {
                CloseHandle(logonTokenHandle);
            }
            return identity;
        }

        public static string CurrentUserName
        {
            get
            {
                return WindowsIdentity.GetCurrent().Name;
            }
        }



        /// <summary>
        /// Method to Log On as another user
        /// </summary>
        /// <param name="userName">User to Log On As</param>
        /// <param name="windowsDomain">Domain of User's Account</param>
        /// <param name="password">Password for User</param>
        public static void RunAs(string userName, string windowsDomain, string password)
        {
            // The context is kept so RevertRunningThreadToTheIdentityofCreator can undo it.
            windowsImpersonationContext = GetWindowsIdentity(userName, windowsDomain, password).Impersonate();
        }

        /// <summary>
        /// Method to Revert running thread to the security context of the Creator
        /// </summary>
        public static void RevertRunningThreadToTheIdentityofCreator()
        {
            // Does nothing when RunAs has not run; the context is not cleared afterwards, so a
            // second call undoes the same context again.
            if (windowsImpersonationContext != null)
            {
                windowsImpersonationContext.Undo();
            }
        }

        /// <summary>
        /// Verify the Password of a Windows User
        /// </summary>
        /// <param name="domainName"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool VerifyWindowsUserPassword(string domainName, string userName, string password)
        {
            bool IsPasswordCorrect = false;
            try
            {
                
                // Success is shown by getting an identity and impersonating it without throwing;
                // the impersonation is undone at once.
                GetWindowsIdentity(userName, domainName, password).Impersonate().Undo();
                IsPasswordCorrect = true;
            }
            catch
            {
                IsPasswordCorrect = false;
            }
            return IsPasswordCorrect;
        }

        public static bool IsAuthenticated()
        {
            return WindowsIdentity.GetCurrent().IsAuthenticated;
        }


        public static void SetPrincipalPolicy(PrincipalPolicy policy)
        {
            AppDomain.CurrentDomain.SetPrincipalPolicy(policy);
        }

        /// <summary>
        /// The cast throws InvalidCastException unless the current principal is a WindowsPrincipal,
        /// for example after SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal).
        /// </summary>
        public static bool IsInRole(string roleName)
        {
            return ((WindowsPrincipal)System.Threading.Thread.CurrentPrincipal).IsInRole(roleName);
        }

        public static bool IsInRole(WindowsBuiltInRole role)
        {
            return ((WindowsPrincipal)System.Threading.Thread.CurrentPrincipal).IsInRole(role);
        }
    }
}
