using System;
using System.Windows.Forms;

namespace Primer.Common
{
	/// <summary>
	/// Hjälpmetoder för kontroller.
	/// </summary>
	public class ControlsHelper
	{
		/// <summary>
		/// Private konstruktor förhindrar instansiering av klassen.
		/// </summary>
		private ControlsHelper()
		{

		}

		/// <summary>
		/// General method for testing if an object is a certain type.
		/// </summary>
		/// <param name="sourceType"></param>
		/// <param name="derivedType"></param>
		/// <returns></returns>
		public static bool DerivesFromType(Type sourceType, Type derivedType)
		{
			// Returns true when derivedType is sourceType or one of its base classes, so (Button,
			// Control) is true. typeof(object) only matches itself, so (Button, object) is false.
			// A null type, for example after walking up from an interface, ends in the catch and
			// gives false.
			try
			{
				// if it's the same type then that passes the test
				if (sourceType == derivedType && sourceType == typeof(object))
					return true;

				// if it's ultimately derived from object, then it fails since we
				// did want the base types to be identical
				if (sourceType == typeof(object))
					return false;

				// if the types are the same we already know it's not that derived
				if (sourceType == derivedType)
					return true;

				// Recursively call this method.
				return DerivesFromType(sourceType.BaseType, derivedType);
			}
			catch
			{
				return false;
			}
		}


		/// <summary>
		/// Add a splitter to a view.
		/// </summary>
		/// <param name="control1"></param>
		/// <param name="control2"></param>
		/// <param name="vertical"></param>
		/// <returns></returns>
		public static Splitter AddSplitter(Control control1, Control control2, bool vertical)
		{
			// control2 must have the same parent as control1.
			Control parent = control1.Parent;

			if (parent.Controls.IndexOf(control2) > parent.Controls.IndexOf(control1))
			{
				// Docking is laid out from the highest child index down. Putting the Fill control
				// at index 0 means it docks last and takes the space left over.
				parent.Controls.SetChildIndex(control2, 0);
			}

			Splitter split = new Splitter();

			split.Dock = DockStyle.Left;
			control2.Dock = DockStyle.Fill;

			if (vertical)
			{
				control1.Dock = DockStyle.Left;
				split.Dock = DockStyle.Left;
				split.Width = 6;
			}
			else
			{
				control1.Dock = DockStyle.Top;
				split.Dock = DockStyle.Top;
				split.Height = 6;
				split.Cursor = Cursors.HSplit;
			}
			parent.Controls.Add(split);
			// Index 1 places the splitter just before the Fill control, so it docks right next to
			// control1.
			parent.Controls.SetChildIndex(split, 1);
			parent.ResumeLayout();
			return split;
		}

		/// <summary>
		/// Clear all the text on all controls in a collection. This is a recursive call.
		/// </summary>
		/// <param name="cc"></param>
		public static void ClearTextOnControlsInCollection(Control.ControlCollection cc)
		{
			// Only these control types are reset. Panel subclasses are descended into, but other
			// containers are not.
			foreach(Control c in cc)
			{
				if(c is System.Windows.Forms.TextBox)
					c.Text				= String.Empty;
				else if(c is System.Windows.Forms.CheckBox)
					((System.Windows.Forms.CheckBox)c).Checked = false;
				else if(c is System.Windows.Forms.GroupBox)
					ClearTextOnControlsInCollection(((System.Windows.Forms.GroupBox)c).Controls);
				else if(c is System.Windows.Forms.ComboBox)
					((System.Windows.Forms.ComboBox)c).SelectedIndex = -1;
				else if(c is System.Windows.Forms.Panel)
					ClearTextOnControlsInCollection(((System.Windows.Forms.Panel)c).Controls);
				else if(c is Primer.Windows.Controls.DataGrid.DataGrid)
					((Primer.Windows.Controls.DataGrid.DataGrid)c).DataSource = null;
			}		
		}
	}
}
