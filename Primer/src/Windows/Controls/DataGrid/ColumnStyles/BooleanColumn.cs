namespace Primer.Windows.Controls.DataGrid.ColumnStyles
{
	/// <summary>
	/// A true / false column chosen from a drop-down list. A click on a selected row toggles the
	/// value when DoEdit allows it.
	/// </summary>
	public class BooleanColumn : ComboBox
	{
		public BooleanColumn(string _HeaderText, string _MappingName)
			: base()
		{
			HeaderText = _HeaderText;
			MappingName = _MappingName;
			Items.Add(true);
			Items.Add(false);
		}

		/// <summary>
		/// Whether the value may be changed: false for a read-only column.
		/// </summary>
		public virtual bool DoEdit()
		{
			return !ReadOnly;
		}
	}
}
