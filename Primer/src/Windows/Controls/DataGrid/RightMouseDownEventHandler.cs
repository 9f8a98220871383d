namespace Primer.Windows.Controls.DataGrid
{
	/// <summary>
	/// This event is raised whenever the right mouse button is depressed.
	/// </summary>
	public delegate void RightMouseDownEventHandler();
}
