namespace Primer.Windows.Controls.ComboBoxes
{
	/// <summary>
	/// Summary description for AfterSelectEventHandler.
	/// </summary>
	public delegate void AfterSelectEventHandler();
}
