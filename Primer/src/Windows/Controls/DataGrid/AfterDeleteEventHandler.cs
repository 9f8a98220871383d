namespace Primer.Windows.Controls.DataGrid
{
	/// <summary>
	/// Summary description for AfterDeleteEventHandler.
	/// </summary>
	public delegate void AfterDeleteEventHandler();
}
