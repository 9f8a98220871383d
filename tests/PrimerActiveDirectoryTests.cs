/*
 * Checks how ActiveDirectoryHelper turns a comma-separated list of ADS_USER_FLAG_ENUM names into
 * flag bits and how it builds an LDAP path. The parser is private, so a helper reaches it by
 * reflection and unwraps the reflection exception so tests see the parser's own exception. The
 * path test uses the constructor that takes an organizational unit and a domain.
 */
using System;
using System.Reflection;
using Primer.Common.ActiveDirectory;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The request's flags/removeflags, parsed by ActiveDirectoryHelper as ADS_USER_FLAG_ENUM names.
    /// </summary>
    public class PrimerActiveDirectoryTests
    {
        /// <summary>
        /// Passes the flags string to the private instance method GetUserFlags and returns its
        /// result as object.
        /// </summary>
        private static object GetUserFlags(string flags)
        {
            // A given server keeps the constructor from looking for one.
            ActiveDirectoryHelper helper = new ActiveDirectoryHelper(new ConnectionInfo { DSAServer = "127.0.0.1" });
            MethodInfo method = typeof(ActiveDirectoryHelper).GetMethod("GetUserFlags", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                return method.Invoke(helper, new object[] { flags });
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the parser's own exception so Assert.Throws<ArgumentException> can
                // match it.
                throw e.InnerException;
            }
        }

        [Fact]
        public void FlagNamesParseToUserAccountControlBits()
        {
            // 0x10200 is the bitwise OR of ADS_UF_NORMAL_ACCOUNT (0x200) and
            // ADS_UF_DONT_EXPIRE_PASSWD (0x10000).
            Assert.Equal(0x10200, (int)(ADS_USER_FLAG_ENUM)GetUserFlags("ADS_UF_NORMAL_ACCOUNT,ADS_UF_DONT_EXPIRE_PASSWD"));
        }

        [Fact]
        public void UnknownFlagNameIsRejected()
        {
            // One bad name in the list rejects the whole string, even when the other name is
            // valid.
            ArgumentException e = Assert.Throws<ArgumentException>(() => GetUserFlags("ADS_UF_NORMAL_ACCOUNT,ADS_UF_NO_SUCH_FLAG"));
            // The exception names the flags parameter.
            Assert.Equal("flags", e.ParamName);
        }

        [Fact]
        public void PathOfAServerWithNoPortUsesPort389()
        {
            ActiveDirectoryHelper helper = new ActiveDirectoryHelper(new ConnectionInfo { DSAServer = "127.0.0.1" }, "ou=Sales", "dc=northwind,dc=example");
            Assert.Equal("LDAP://127.0.0.1:389/ou=Sales,dc=northwind,dc=example", helper.DistinguishedName);
        }
    }
}
