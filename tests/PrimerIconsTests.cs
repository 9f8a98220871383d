/*
 * Checks through reflection that every public static property on Icon16x16 gives a 16-pixel icon.
 * It then spot-checks the 32-pixel set and the embedded-resource lookup, and reads a bitmap from
 * the internal resources class.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using Primer.Drawing.Icons;
using Xunit;

namespace Tests
{
    public class PrimerIconsTests
    {
        [Fact]
        public void EveryIconGetterReturnsItsIcon()
        {
            PropertyInfo[] getters = typeof(Icon16x16).GetProperties(BindingFlags.Public | BindingFlags.Static);
            // The lower bound stops the loop from passing with nothing checked if the reflection
            // filter found no properties.
            Assert.True(getters.Length > 100);
            foreach (PropertyInfo getter in getters)
            {
                // GetValue(null) works because the properties are static, and the cast throws if a
                // getter returns anything other than an Icon.
                Icon icon = (Icon)getter.GetValue(null);
                Assert.True(icon.Width == 16, getter.Name);
            }
            Assert.Equal(32, Icon32x32.Network.Width);
            Assert.Equal(16, Icon16x16.GetEmbeddedIcon("anchor.ico", "Primer.Drawing.Icons.x16.").Height);
            // The namespace prefix is joined as given, so without the trailing dot the resource
            // name does not resolve.
            Assert.Throws<System.ArgumentException>(() => Icon16x16.GetEmbeddedIcon("anchor.ico", "Primer.Drawing.Icons.x16"));
        }

        [Fact]
        public void LogoBitmapIsInTheResources()
        {
            // The resources class is internal, so it is fetched by name from the icon assembly and
            // read with non-public binding flags.
            PropertyInfo logo = typeof(Icon16x16).Assembly.GetType("Primer.Properties.Resources")
                .GetProperty("evsaVel_logo", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.IsType<Bitmap>(logo.GetValue(null));
        }
    }
}
