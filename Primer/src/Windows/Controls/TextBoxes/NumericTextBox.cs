using System;
using System.Text;
using Primer.Common;
using System.Windows.Forms;
using System.ComponentModel;

namespace Primer.Windows.Controls.TextBoxes
{
	/// <summary>
	/// Only the digits 0 to 9 are kept, so negative or decimal values cannot be entered.
	/// </summary>
	public class NumericTextBox : Primer.Windows.Controls.TextBoxes.TextBox
	{
		#region Members
		private Nullable<int> minValue = null;
		protected Nullable<int> maxValue = null;
		#endregion
		#region Properties
		public virtual Nullable<int> MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue = value;
			}
		}

		public virtual Nullable<int> MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
			}
		}

		#endregion
		#region Event Handlers
		protected override void OnValidating(CancelEventArgs e)
		{
			base.OnValidating(e);

			// Empty text passes validation. Below MinValue or above MaxValue, the focus stays in the
			// box and the box blinks. The text holds digits only, so a number int cannot hold lies
			// above both.
			if ((minValue.HasValue || maxValue.HasValue) && (Text.Length > 0))
			{
				int iEntered;
				bool bTooLarge = !int.TryParse(Text, out iEntered);

				if ((!bTooLarge && (iEntered < minValue) && (minValue.HasValue)) || ((bTooLarge || iEntered > maxValue) && (maxValue.HasValue)))
				{
					e.Cancel = true;
					Primer.Common.ControlMethods.Blink(this);
				}

			}
		}
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);

			// Alt or Ctrl combinations and backspace (char 8) pass through so shortcuts and
			// deletion still work.
			if (((Control.ModifierKeys & Keys.Alt) != 0) || ((Control.ModifierKeys & Keys.Control) != 0) || e.KeyChar == (char)Keys.Back)
				return;

			if (!this.CharValid(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			// Strips pasted or assigned text, so "12-3a4" becomes "1234". The reassignment
			// re-enters this method, which then finds nothing to change. The event is passed on
			// after, so its subscribers see the digits only.
			StringBuilder sb = new StringBuilder();

			string text = Text;

			for (int nCounter = 0; nCounter < text.Length; nCounter++)
			{
				char ch = text[nCounter];

				if (this.CharValid(ch))
				{
					sb.Append(ch);
				}
			}

			if (Text != sb.ToString())
			{
				Text = sb.ToString();
			}
			base.OnTextChanged(e);
		}
		#endregion

		#region Methods

		protected virtual bool CharValid(char ch)
		{
			return ch >= '0' && ch <= '9';
		}

		#endregion

		#region Properties
		/// <summary>
		/// Gets the text string as an integer, or null when the box is empty or its number does not
		/// fit in an integer
		/// </summary>
		public virtual Nullable<int> Value
		{
			get
			{
				int iValue;
				return int.TryParse(Text, out iValue) ? iValue : (Nullable<int>)null;
			}
		}
		#endregion
	}
}
