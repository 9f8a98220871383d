using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Primer.Windows.Launcher;

namespace Primer.Windows.Controls.RadioButtons
{
	/// <summary>
	/// Hey another Gui Redundant class
	/// </summary>
	public class RadioButton : System.Windows.Forms.RadioButton
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		protected bool notificationsEnabled = true;

		#region Constructor

		public RadioButton()
		{
			// Creates the component container before the settings are applied.
			InitializeComponent();

			// Applies the shared font and FlatStyle at once. Turning NotificationsEnabled off
			// later stops further updates but keeps the current values.
			OnSettings_Invalidated(this, null);
			Primer.Windows.Controls.Settings.Invalidated += new Primer.Windows.Controls.InvalidatedEventHandler(this.OnSettings_Invalidated);
		}

		public RadioButton(IContainer container) : this()
		{
			// Adding the control to the container ties its disposal to that container.
			container.Add(this);
		}

		#endregion

		#region Virtual void's

		protected virtual void OnSettings_Invalidated(object sender, EventArgs e)
		{
			if (NotificationsEnabled)
			{
				this.Font = Primer.Windows.Controls.Settings.Font;
				this.FlatStyle = Primer.Windows.Controls.Settings.FlatStyle;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets / sets the option allowing flags for current font property
		/// </summary>
		[Category("UserControlBehaviour"),
		 Description("Blah bla´h")]
		public virtual bool NotificationsEnabled
		{
			get { return notificationsEnabled; }
			set { notificationsEnabled = value; }
		}
		#endregion

		#region Protected methods

		protected override void Dispose( bool disposing )
		{
			// The container is disposed, and the control taken off the settings manager's static
			// event, only on an explicit Dispose, not during finalization.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				Primer.Windows.Controls.Settings.Invalidated -= new Primer.Windows.Controls.InvalidatedEventHandler(this.OnSettings_Invalidated);
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
