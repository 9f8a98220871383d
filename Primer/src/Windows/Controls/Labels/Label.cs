using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Primer.Windows.Launcher;

namespace Primer.Windows.Controls.Labels
{
	public class Label : System.Windows.Forms.Label, IUserControlsSettingsBehaviour
	{
	
		#region Members
		/// <summary>
		/// Enables / disables the listening of the settings manager's Invalidate event.
		/// This event is necessary so as to for usercontrols to react when the application
		/// Notifies the settings manager, a change in global properties has been made
		/// </summary>
		protected bool notificationsEnabled = true;

		#endregion

		#region Constructor

        public Label() : base()
		{
			// The field starts as true, so this first call always applies the shared font and
			// FlatStyle.
			OnSettings_Invalidated(this, null);


			//Redirect Event Handlers to a common method.
			Settings.Invalidated += new InvalidatedEventHandler(this.OnSettings_Invalidated);
		}

		#endregion

		#region Virtual void's

		protected virtual void OnSettings_Invalidated(object sender, EventArgs e)
		{
			// Both Font and FlatStyle follow the shared settings while this is true.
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
		 Description("Global flag for Font change enabled true / false")]
		public virtual bool NotificationsEnabled
		{
			get { return notificationsEnabled; }
			set { notificationsEnabled = value; }
		}
		#endregion

		#region Protected methods

		protected override void Dispose(bool disposing)
		{
			// Takes the control off the settings manager's static event, which would otherwise
			// keep it alive and keep calling it.
			if (disposing)
			{
				Settings.Invalidated -= new InvalidatedEventHandler(this.OnSettings_Invalidated);
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
