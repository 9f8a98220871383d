using System;
using System.Drawing;
using System.Windows.Forms;

namespace Primer.Windows.Controls.DataGrid.ColumnStyles
{
	/// <summary>
	/// A column edited with a drop-down list: the cell shows its value as text, and editing it
	/// shows a ComboBox over the cell holding the column's Items.
	/// </summary>
	public class ComboBox : System.Windows.Forms.DataGridTextBoxColumn
	{
		private System.Windows.Forms.ComboBox comboBox = new System.Windows.Forms.ComboBox();
		private bool editing = false;

		public ComboBox()
			: base()
		{
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox.Visible = false;
			comboBox.SelectionChangeCommitted += new EventHandler(OnComboBox_SelectionChangeCommitted);
		}

		/// <summary>
		/// Gets the choices of the drop-down list.
		/// </summary>
		public System.Windows.Forms.ComboBox.ObjectCollection Items
		{
			get { return comboBox.Items; }
		}

		protected override void SetDataGridInColumn(System.Windows.Forms.DataGrid value)
		{
			base.SetDataGridInColumn(value);
			if (value != null && comboBox.Parent != value)
			{
				value.Controls.Add(comboBox);
			}
		}

		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
		{
			if (readOnly || this.ReadOnly)
			{
				return;
			}
			editing = true;
			comboBox.Bounds = bounds;
			comboBox.SelectedItem = GetColumnValueAtRow(source, rowNum);
			comboBox.Visible = cellIsVisible;
			comboBox.BringToFront();
			comboBox.Focus();
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			if (editing)
			{
				editing = false;
				comboBox.Visible = false;
				if (comboBox.SelectedItem != null)
				{
					SetColumnValueAtRow(dataSource, rowNum, comboBox.SelectedItem);
				}
				Invalidate();
			}
			return true;
		}

		protected override void Abort(int rowNum)
		{
			editing = false;
			comboBox.Visible = false;
			Invalidate();
		}

		private void OnComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			ColumnStartedEditing(comboBox);
		}
	}
}
