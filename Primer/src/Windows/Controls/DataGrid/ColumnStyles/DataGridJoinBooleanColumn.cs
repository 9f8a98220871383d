using System.Data;
using System.Windows.Forms;

namespace Primer.Windows.Controls.DataGrid.ColumnStyles
{
	/// <summary>
	/// A boolean column of a joined value: MappingName names a column that the bound table holds
	/// as a copy and the parent table (reached through the relation RelationName) owns. The column
	/// shows and writes the parent's value; the grid toggles it on a click.
	/// </summary>
	public class DataGridJoinBooleanColumn : DataGridBoolColumn
	{
		private string _RelationName;

		/// <summary>
		/// Gets sets the name of the relation from the bound (child) table to the parent table.
		/// </summary>
		[System.ComponentModel.Category("Data"), System.ComponentModel.Description("Relation from the bound table to the table holding the value")]
		public string RelationName
		{
			get { return _RelationName; }
			set { _RelationName = value; }
		}

		public DataGridJoinBooleanColumn(string _HeaderText, string _RelationName, string _MappingName)
			: base()
		{
			HeaderText = _HeaderText;
			RelationName = _RelationName;
			MappingName = _MappingName;
			AllowNull = false;
		}

		/// <summary>
		/// Reads the value from the parent row; a row without a parent shows false.
		/// </summary>
		protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
		{
			DataRow drParent = ((DataRowView)source.List[rowNum]).Row.GetParentRow(RelationName);
			return drParent == null ? false : drParent[MappingName];
		}

		/// <summary>
		/// Writes the value to the parent row, where it was read from.
		/// </summary>
		protected override void SetColumnValueAtRow(CurrencyManager source, int rowNum, object value)
		{
			DataRow drParent = ((DataRowView)source.List[rowNum]).Row.GetParentRow(RelationName);
			if (drParent != null)
			{
				drParent[MappingName] = value;
			}
		}
	}
}
