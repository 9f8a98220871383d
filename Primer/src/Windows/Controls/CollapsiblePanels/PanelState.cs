namespace Primer.Windows.Controls.CollapsiblePanels
{
	/// <summary>
	/// Summary description for PanelState.
	/// </summary>
	public enum PanelState
	{
		/// <summary>
		/// Expanded is 0 and is therefore the default state.
		/// </summary>
		Expanded,
		Collapsed
	}
}
