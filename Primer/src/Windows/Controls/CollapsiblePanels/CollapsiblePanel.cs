using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Primer.Windows.Controls.CollapsiblePanels
{
	/// <summary>
	/// A panel with a title bar. Clicking the title bar collapses the panel to the bar and expands
	/// it again to the height it had.
	/// </summary>
	public class CollapsiblePanel : Panel
	{
		#region Members

		private System.Windows.Forms.Label titleLabel = new System.Windows.Forms.Label();
		private PanelState panelState = PanelState.Expanded;
		private int expandedHeight;

		#endregion

		#region Events

		public event PanelStateChangedEventHandler PanelStateChanged;

		#endregion

		#region Constructor

		public CollapsiblePanel()
		{
			this.titleLabel.Dock = DockStyle.Top;
			this.titleLabel.Height = 20;
			this.titleLabel.BackColor = SystemColors.ActiveCaption;
			this.titleLabel.ForeColor = SystemColors.ActiveCaptionText;
			this.titleLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.titleLabel.Click += new EventHandler(this.OnTitleLabel_Click);
			this.Controls.Add(this.titleLabel);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets / sets the text of the title bar.
		/// </summary>
		[Category("Appearance")]
		public string Title
		{
			get { return this.titleLabel.Text; }
			set { this.titleLabel.Text = value; }
		}

		/// <summary>
		/// Gets / sets whether the panel is expanded or collapsed to its title bar.
		/// </summary>
		[Category("Appearance"), DefaultValue(PanelState.Expanded)]
		public PanelState PanelState
		{
			get { return this.panelState; }
			set
			{
				if (this.panelState == value)
				{
					return;
				}

				this.panelState = value;
				if (value == PanelState.Collapsed)
				{
					this.expandedHeight = this.Height;
					this.Height = this.titleLabel.Height;
				}
				else
				{
					this.Height = this.expandedHeight;
				}

				if (this.PanelStateChanged != null)
				{
					this.PanelStateChanged(this, new PanelEventArgs(this));
				}
			}
		}

		#endregion

		#region Event Handlers

		private void OnTitleLabel_Click(object sender, EventArgs e)
		{
			this.PanelState = this.panelState == PanelState.Expanded ? PanelState.Collapsed : PanelState.Expanded;
		}

		#endregion
	}
}
