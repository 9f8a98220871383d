using System;

namespace Primer.Windows.Controls.DataGridViews
{
	/// <summary>
	/// Event args of the FilterChanged and ValueChanged events: the reason, and for a cell change
	/// the row, the column and the new value (-1, -1 and null otherwise).
	/// </summary>
	public class FilterDataGridEventArgs : EventArgs
	{
		private FilterChangeEnum filterChange;
		private int rowIndex;
		private int columnIndex;
		private object value;

		public FilterDataGridEventArgs(FilterChangeEnum filterChange)
			: this(filterChange, -1, -1, null)
		{
		}

		public FilterDataGridEventArgs(FilterChangeEnum filterChange, int rowIndex, int columnIndex, object value)
		{
			this.filterChange = filterChange;
			this.rowIndex = rowIndex;
			this.columnIndex = columnIndex;
			this.value = value;
		}

		public FilterChangeEnum FilterChange
		{
			get { return this.filterChange; }
		}

		public int RowIndex
		{
			get { return this.rowIndex; }
		}

		public int ColumnIndex
		{
			get { return this.columnIndex; }
		}

		public object Value
		{
			get { return this.value; }
		}
	}
}
