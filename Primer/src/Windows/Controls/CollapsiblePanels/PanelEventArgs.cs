using System;

namespace Primer.Windows.Controls.CollapsiblePanels
{
	/// <summary>
	/// Event args of PanelStateChanged: the panel whose state changed.
	/// </summary>
	public class PanelEventArgs : EventArgs
	{
		private CollapsiblePanel panel;

		public PanelEventArgs(CollapsiblePanel panel)
		{
			this.panel = panel;
		}

		public CollapsiblePanel CollapsiblePanel
		{
			get { return this.panel; }
		}
	}
}
