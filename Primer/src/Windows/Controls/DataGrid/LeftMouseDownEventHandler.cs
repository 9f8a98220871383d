namespace Primer.Windows.Controls.DataGrid
{
	/// <summary>
	/// This event is raised whenever the left mouse button is depressed.
	/// </summary>
	public delegate void LeftMouseDownEventHandler();
}
