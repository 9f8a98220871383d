namespace Primer.Windows.Controls.CollapsiblePanels
{
	/// <summary>
	/// Summary description for PanelStateChangedEventHandler.
	/// </summary>
	public delegate void PanelStateChangedEventHandler(object sender, PanelEventArgs e); 
}
