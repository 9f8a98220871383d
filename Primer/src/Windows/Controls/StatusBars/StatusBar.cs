using Primer.Common;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System;

namespace Primer.Windows.Controls.StatusBars
{
	/// <summary>
	/// This class was only added so i can default the statusBar drawing to a LOT nicer colors and gradient ons
	/// All emphasis on easy implementation and correct behaviour included !!!
	/// </summary>
	public class StatusBar : System.Windows.Forms.StatusBar
	{
		#region Members

		private Pen borderPen = new Pen(Color.Yellow);
		SolidBrush brYellowFontBrush = new SolidBrush(Color.Yellow);
		/// <summary>
		/// The back colours of panels 0 to 2, repeated from the fourth panel on.
		/// </summary>
		SolidBrush[] arBrushes = new SolidBrush[3];
		protected bool notificationsEnabled = true;

		#endregion

		#region Constructor

		public StatusBar()
			: base()
		{
			//Init the brush array
			arBrushes[0] = new SolidBrush(Color.Blue);
			arBrushes[1] = new SolidBrush(Color.Green);
			arBrushes[2] = new SolidBrush(Color.Pink);

			// DrawItem is raised only for panels whose Style is OwnerDraw.
			DrawItem +=new StatusBarDrawItemEventHandler(this.OnStatusBar_DrawItem);

			// Applies the current font once now, then follows every later change while
			// NotificationsEnabled is true.
			OnSettings_Invalidated(this, null);			
			Primer.Windows.Controls.Settings.Invalidated += new Primer.Windows.Controls.InvalidatedEventHandler(this.OnSettings_Invalidated);
		}

		#endregion

		#region Virtual void's

		protected virtual void OnSettings_Invalidated(object sender, EventArgs e)
		{
			if (NotificationsEnabled)
			{
				this.Font = Primer.Windows.Controls.Settings.Font;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets / sets the option allowing flags for current font property
		/// </summary>
		[Category("UserControlBehaviour"),
		 Description("Adds the ability to change font on the fly")]
		public virtual bool NotificationsEnabled
		{
			get { return notificationsEnabled; }
			set { notificationsEnabled = value; }
		}
		#endregion

		#region Protected methods

		protected override void Dispose(bool disposing)
		{
			// Releases the pen and brushes, and leaves the settings manager's static event, before
			// the base dispose.
			Primer.Windows.Controls.Settings.Invalidated -= new Primer.Windows.Controls.InvalidatedEventHandler(this.OnSettings_Invalidated);
			borderPen.Dispose();
			brYellowFontBrush.Dispose();

			for (int nCounter = 0; nCounter < arBrushes.Length; nCounter++)
			{
				this.arBrushes[nCounter].Dispose();
			}

            base.Dispose(disposing);
		}

		#endregion

		#region Delegates

		protected virtual void OnStatusBar_DrawItem(object sender, StatusBarDrawItemEventArgs sbdevent)
		{
			Graphics gr = sbdevent.Graphics;
			StatusBar sb = (StatusBar)sender;

			// The float rectangle is the layout box for DrawString, so text is wrapped and clipped
			// to the panel.
			RectangleF r = new RectangleF(sbdevent.Bounds.X, sbdevent.Bounds.Y, sbdevent.Bounds.Width, sbdevent.Bounds.Height);
			//draw border
			gr.DrawRectangle(borderPen, sbdevent.Bounds); 
			//paint back with special color using index; from the fourth panel on the colours repeat
			sbdevent.Graphics.FillRectangle(arBrushes[sbdevent.Index % arBrushes.Length], sbdevent.Bounds); 
			gr.DrawString(Panels[sbdevent.Index].Name, sb.Font, brYellowFontBrush, r);                
		}
		#endregion
	}
}
