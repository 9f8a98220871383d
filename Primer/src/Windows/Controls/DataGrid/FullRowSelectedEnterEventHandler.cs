namespace Primer.Windows.Controls.DataGrid
{
	/// <summary>
	/// This delegate method is for the FullRowSelectedEnter event. "rowIndex" is the index of the DataRow within the DataTable that appears next to that row in the grid.
	/// </summary>
	public delegate void FullRowSelectedEnterEventHandler(int rowIndex);
}
