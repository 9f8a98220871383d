/*
 * Checks the static validation helpers: date parsing across leap days, null and DBNull read as
 * false, and the TextBox handlers that format a postcode and a personnummer or refuse keys.
 */
using System;
using System.Windows.Forms;
using Primer.Common;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Dates, DBNull-safe booleans and the postcode and personnummer checks on a TextBox.
    /// </summary>
    public class PrimerValidationTests
    {
        /// <summary>
        /// 2020 is a leap year and 2021 is not, so only the first 29 February parses.
        /// </summary>
        [Theory]
        [InlineData("2020-02-29", true)]
        [InlineData("2021-02-29", false)]
        public void DatesAreRecognised(string value, bool isDate)
        {
            Assert.Equal(isDate, Validation.IsDate(value));
        }

        [Fact]
        public void NullAndDBNullReadAsFalse()
        {
            // Null and DBNull both give false instead of failing a conversion, and 1 reads as
            // true.
            Assert.False(Validation.GetBoolean(null));
            Assert.False(Validation.GetBoolean(DBNull.Value));
            Assert.True(Validation.GetBoolean(1));
        }

        /// <summary>
        /// Five digits get a space after the third. Text that already has the space is left as it
        /// is, so running the handler again gives the same text.
        /// </summary>
        [Theory]
        [InlineData("12345", "123 45")]
        [InlineData("123 45", "123 45")]
        public void PostcodeGetsItsSpace(string typed, string shown)
        {
            using (TextBox tb = new TextBox { Text = typed })
            {
                Validation.PostNr(tb);
                Assert.Equal(shown, tb.Text);
            }
        }

        /// <summary>
        /// Ten digits get a dash after the sixth, and text that already holds the dash is
        /// unchanged.
        /// </summary>
        [Theory]
        [InlineData("8001011234", "800101-1234")]
        [InlineData("800101-1234", "800101-1234")]
        public void PersonnummerGetsItsDash(string typed, string shown)
        {
            using (TextBox tb = new TextBox { Text = typed })
            {
                Validation.PersonNr_TextChanged(tb);
                Assert.Equal(shown, tb.Text);
            }
        }

        /// <summary>
        /// Handled true means the key is refused. A digit is taken, a first dash after six digits
        /// is taken, a second dash is refused, and a character such as ':' is refused.
        /// </summary>
        [Theory]
        [InlineData("800101", '5', false)]
        [InlineData("800101", '-', false)]
        [InlineData("800101-", '-', true)]
        [InlineData("800101", ':', true)]
        public void PersonnummerTakesDigitsAndOneDash(string text, char key, bool refused)
        {
            using (TextBox tb = new TextBox { Text = text })
            {
                KeyPressEventArgs e = new KeyPressEventArgs(key);
                Validation.PersonNr_KeyPress(tb, e);
                Assert.Equal(refused, e.Handled);
            }
        }
    }
}
