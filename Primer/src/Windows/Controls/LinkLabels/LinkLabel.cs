using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Primer.Windows.Launcher;

namespace Primer.Windows.Controls.LinkLabels
{
	public class LinkLabel : System.Windows.Forms.LinkLabel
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

		public LinkLabel() : base()
		{
			// Applies the settings once at construction and then on every Invalidated event.
			OnSettings_Invalidated(this, null);

			//Add Event Handlers.
			Settings.Invalidated += new InvalidatedEventHandler(this.OnSettings_Invalidated);
		}

		#endregion

		#region Virtual voids

		protected virtual void OnSettings_Invalidated(object sender, EventArgs e)
		{
			// When this is false, the control keeps whatever font and FlatStyle it already has.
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
