using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Primer.Common
{
	/// <summary>
	/// Helper methods for controls.
	/// </summary>
	public static class ControlMethods
	{
		/// <summary>
		/// Prints an image of the form, as it shows on screen, on one page. With showPrintDialog the
		/// user picks the printer first and can cancel.
		/// </summary>
		public static void Print(Form form, bool showPrintDialog)
		{
			using (Bitmap image = new Bitmap(form.Width, form.Height))
			using (PrintDocument document = new PrintDocument())
			{
				form.DrawToBitmap(image, new Rectangle(0, 0, form.Width, form.Height));
				document.DocumentName = form.Text;
				document.PrintPage += delegate(object sender, PrintPageEventArgs e)
				{
					e.Graphics.DrawImage(image, e.MarginBounds.Location);
				};

				if (showPrintDialog)
				{
					using (PrintDialog dialog = new PrintDialog())
					{
						dialog.Document = document;
						if (dialog.ShowDialog(form) != DialogResult.OK)
						{
							return;
						}
					}
				}
				document.Print();
			}
		}

		/// <summary>
		/// Makes the control blink to draw the user's eye to it: its background turns red and back
		/// three times. Returns at once; the blinking runs on a timer of the UI thread.
		/// </summary>
		public static void Blink(Control control)
		{
			Color backColor = control.BackColor;
			int ticks = 0;
			Timer timer = new Timer();
			timer.Interval = 150;
			timer.Tick += delegate(object sender, EventArgs e)
			{
				ticks++;
				control.BackColor = (ticks % 2 == 1) ? Color.Red : backColor;
				if (ticks == 6)
				{
					timer.Stop();
					timer.Dispose();
				}
			};
			timer.Start();
		}
	}
}
