using System;

namespace Primer.Windows.Controls.DataGrid
{
	/// <summary>
	/// CellChanged works just like RowChanged except that RowChanged only 
	/// gets raised for changes to a particular row
	/// </summary>
	public delegate void RowChangedEventHandler(object sender, System.EventArgs e);
}
