/*
 * Checks that the role helper works from Thread.CurrentPrincipal. A generic principal makes it
 * throw, while a Windows principal for the current account answers false for an unknown group. The
 * thread's principal is saved and restored so other tests keep theirs.
 */
using System;
using System.Security.Principal;
using System.Threading;
using Primer.Common;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The current user's identity and roles, as Mono gives them from the Unix account.
    /// </summary>
    public class PrimerSecurityTests
    {
        [Fact]
        public void RoleChecksNeedAWindowsPrincipal()
        {
            IPrincipal saved = Thread.CurrentPrincipal;
            try
            {
                Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity("someone"), new string[0]);
                // The InvalidCastException shows the role check needs a Windows principal, not
                // just any IPrincipal.
                Assert.Throws<InvalidCastException>(() => Security.IsInRole("users"));

                Thread.CurrentPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                Assert.False(Security.IsInRole("no-such-group-here"));
            }
            finally
            {
                Thread.CurrentPrincipal = saved;
            }
        }
    }
}
