using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Primer.Windows.Launcher;

namespace Primer.Windows.Controls.GroupBoxes
{
	public class GroupBox : System.Windows.Forms.GroupBox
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

        public GroupBox() : base()
		{
			// Applies the shared font and FlatStyle immediately, then on each Invalidated event.
			OnSettings_Invalidated(this, null);
			//Redirect Event Handlers to a common method.
			Settings.Invalidated += new InvalidatedEventHandler(this.OnSettings_Invalidated);
		}

		#endregion

		#region Delegates

		protected virtual void OnSettings_Invalidated(object sender, EventArgs e)
		{
			// While this is false, global changes leave the font and FlatStyle untouched.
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
