using System;

namespace Primer.Windows.UserControls
{
	/// <summary>
	/// Event args of the Browser's onAction event: which browser action was taken.
	/// </summary>
	public class BrowserClicked : EventArgs
	{
		private ClickTypeEventEnum clickType;

		public BrowserClicked(ClickTypeEventEnum clickType)
		{
			this.clickType = clickType;
		}

		public ClickTypeEventEnum ClickType
		{
			get { return clickType; }
		}
	}
}
