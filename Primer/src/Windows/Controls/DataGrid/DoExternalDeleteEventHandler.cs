namespace Primer.Windows.Controls.DataGrid
{
	/// <summary>
	/// This is the DoExternalDeleteEventHandler delegate method, which is required to use the DoExternalDelete event handler. See the DoExternalDelete
	/// event for more details, and a complete example on how to use it.
	/// </summary>
	public delegate void DoExternalDeleteEventHandler(object sender, System.ComponentModel.CancelEventArgs e);
}
