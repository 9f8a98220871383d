using System;
using System.Drawing;
using System.Windows.Forms;

namespace Primer.Windows.Controls
{
	/// <summary>
	/// The settings manager the Primer controls share. Each control applies Font and FlatStyle when
	/// it is created and again whenever Invalidated is raised; setting either property raises it.
	/// </summary>
	public sealed class Settings
	{
		#region Members

		private static Font font = Control.DefaultFont;
		private static FlatStyle flatStyle = FlatStyle.Standard;

		#endregion

		#region Events

		/// <summary>
		/// Raised when a shared setting changes, or through Invalidate with the event args the
		/// controls react to (ClearAllEventArgs clears the text boxes).
		/// </summary>
		public static event InvalidatedEventHandler Invalidated;

		#endregion

		#region Constructor

		private Settings()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets / sets the font of all controls that have notifications enabled.
		/// </summary>
		public static Font Font
		{
			get { return font; }
			set
			{
				font = value;
				Invalidate(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets / sets the FlatStyle of all controls that have notifications enabled.
		/// </summary>
		public static FlatStyle FlatStyle
		{
			get { return flatStyle; }
			set
			{
				flatStyle = value;
				Invalidate(EventArgs.Empty);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Notifies every listening control with the given event args.
		/// </summary>
		public static void Invalidate(EventArgs e)
		{
			InvalidatedEventHandler handler = Invalidated;
			if (handler != null)
			{
				handler(null, e);
			}
		}

		#endregion
	}
}
