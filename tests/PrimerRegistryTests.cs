/*
 * Writes, reads and deletes values and key trees under a test-only path in the current user's
 * hive, through the static registry helper.
 */
using Microsoft.Win32;
using Xunit;
using PrimerRegistry = Primer.Common.Registry;

namespace Tests
{
    /// <summary>
    /// The registry helper on Mono's registry store (the current user's hive).
    /// </summary>
    public class PrimerRegistryTests
    {
        private const string Key = @"Software\PrimerTests\Registry";

        [Fact]
        public void ValueIsSetReadAndGoesWithItsKey()
        {
            PrimerRegistry.SetValue(RegistryHive.CurrentUser, Key, "Name", "value");
            Assert.Equal("value", PrimerRegistry.GetValue(RegistryHive.CurrentUser, Key, "Name"));
            // A value name that is absent reads as null rather than throwing.
            Assert.Null(PrimerRegistry.GetValue(RegistryHive.CurrentUser, Key, "Missing"));

            PrimerRegistry.DeleteSubKey(RegistryHive.CurrentUser, Key, true);
            // Deleting the subkey removes its values with it, so the earlier value now reads as
            // null.
            Assert.Null(PrimerRegistry.GetValue(RegistryHive.CurrentUser, Key, "Name"));
            // The key is already gone here, and the test expects this call not to throw.
            PrimerRegistry.DeleteSubKey(RegistryHive.CurrentUser, Key, false);
        }

        [Fact]
        public void KeyTreeIsCreatedAndDeleted()
        {
            // Creating the deepest key also creates the keys above it, and the returned handle is
            // closed straight away.
            PrimerRegistry.CreateSubKey(RegistryHive.CurrentUser, @"Software\PrimerTests\Tree\Child").Close();
            PrimerRegistry.DeleteSubKeyTree(RegistryHive.CurrentUser, @"Software\PrimerTests");
            // Checked with the framework's own registry API, so the result does not rest on the
            // helper's read path.
            Assert.Null(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\PrimerTests"));
        }
    }
}
