namespace Primer.Windows.Controls.DataGrid
{
	/// <summary>
	/// This delegate method is for the doProcessCmdKey event. The "keyData" is the key the user pressed, and the "col" is the information related to which column received the "keydown".
	/// </summary>
	public delegate void doProcessCmdKeyEventHandler (System.Windows.Forms.Keys keyData, int col, System.ComponentModel.CancelEventArgs e);
}
