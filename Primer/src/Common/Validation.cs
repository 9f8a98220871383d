using System;
using System.Windows.Forms;

namespace Primer.Common
{
	/// <summary>
	/// Validering av värden.
	/// </summary>
	public class Validation
	{
		/// <summary>
		/// Privat konstruktor förhindrar instansiering av klassen.
		/// </summary>
		private Validation() {}

		/// <summary>
		/// Tests whether or not a string is of type DateTime.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static bool IsDate(string value)
		{
			try
			{
				// Parsing uses the current culture; null or unparseable text gives false.
				DateTime.Parse(value);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Converts an object value to a bool value. If passed a null value it will return false.
		/// </summary>
		/// <param name="Value">Column value that is a mssql bit column type. Can be null.</param>
		/// <returns>A bool that equals true of false, never null. When null is passed it returns false.
		/// Convert.ToBool(!DBNull) will throw exception, let this be a handy convert method.</returns>
		public static bool GetBoolean(object Value)
		{

			if  (Value == null)
				return false;

			if (Value == System.DBNull.Value)
				return false;
				
			// Strings must be "True" or "False" in any case, and other text throws
			// FormatException. Numbers are true when non-zero.
			return Convert.ToBoolean(Value);

		}

		#region PostNr

		/// <summary>
		/// Automatically inserts whitespace at the correct place in the post number if the user forgets to do so.
		/// </summary>
		/// <param name="tb"></param>
		public static void PostNr(TextBox tb)
		{
			string text = tb.Text;
			if (text.Length == 5 && text.IndexOf(" ") == -1)
			{
				// Example: "12345" becomes "123 45", and the caret moves to the end. If this is
				// called from TextChanged, the inserted space stops a second rewrite.
				tb.Text = text.Substring(0, 3) + " " + text.Substring(3, 2);
				tb.SelectionStart = tb.Text.Length;
			}
		}

		#endregion


		#region PersonNr

		/// <summary>
		/// Don't allow more than one '-'.
		/// </summary>
		/// <param name="tb"></param>
		/// <param name="e"></param>
		public static void PersonNr_KeyPress(TextBox tb, KeyPressEventArgs e)
		{
			// Digits, one '-' and Backspace pass; every other key char is suppressed. Split gives
			// more than one part once a '-' exists, so a second one is rejected.
			if(e.KeyChar == '-')
			{
				if(tb.Text.Split('-').Length > 1)
					e.Handled = true;
			}
			else if (e.KeyChar >= '0' && e.KeyChar <= '9' || e.KeyChar == '-' || e.KeyChar == (char)Keys.Back)
				e.Handled = false;
			else
				e.Handled = true;
		}

		/// <summary>
		/// Automatically inserts a '-' at the correct place in the person number.
		/// </summary>
		/// <param name="tb"></param>
		public static void PersonNr_TextChanged(TextBox tb)
		{
			string text = tb.Text;
			if (text.Length == 10 && text.IndexOf("-") <= -1)
			{
				// Example: "1234567890" becomes "123456-7890". The inserted '-' keeps the
				// TextChanged raised by this assignment from rewriting the text again.
				tb.Text = text.Substring(0, 6) + "-" + text.Substring(6, 4);
				tb.SelectionStart = tb.Text.Length;
			}
		}

		#endregion
	}
}
