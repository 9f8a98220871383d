namespace Primer.Windows.Controls.DataGrid
{
	/// <summary>
	/// RowChanging works just like CellChanging except that RowChanging only 
	/// gets raised for changes to a particular row
	/// </summary>
	public delegate void RowChangingEventHandler(object sender, System.ComponentModel.CancelEventArgs e);
}
