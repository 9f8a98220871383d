using System;
using System.Drawing;
using System.Windows.Forms;

namespace Primer.Common
{
	/// <summary>
	/// Helper methods for forms.
	/// </summary>
	public static class FormMethods
	{
		/// <summary>
		/// Sets the form's icon, as shown in its title bar and on the taskbar, to an image of the
		/// image list.
		/// </summary>
		public static void ChangeIcon(Form form, ImageList imageList, int imageIndex)
		{
			using (Bitmap bitmap = new Bitmap(imageList.Images[imageIndex]))
			{
				form.Icon = Icon.FromHandle(bitmap.GetHicon());
			}
		}

		/// <summary>
		/// Puts control1 on top of control2 with a splitter between them, as
		/// ControlsHelper.AddSplitter does for a horizontal split.
		/// </summary>
		public static Splitter AddHorizontalSplitter(Control control1, Control control2)
		{
			return ControlsHelper.AddSplitter(control1, control2, false);
		}

		/// <summary>
		/// Turns the name of a window state (Normal, Minimized, Maximized; any case) into the
		/// FormWindowState. Any other value throws an ArgumentException, a null one an
		/// ArgumentNullException.
		/// </summary>
		public static FormWindowState WindowState(string windowState)
		{
			return (FormWindowState)Enum.Parse(typeof(FormWindowState), windowState.Trim(), true);
		}
	}
}
