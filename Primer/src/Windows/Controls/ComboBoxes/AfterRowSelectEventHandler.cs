using System.Data;

namespace Primer.Windows.Controls.ComboBoxes
{
	/// <summary>
	/// Summary description for AfterRowSelectEventHandler.
	/// </summary>
	public delegate void AfterRowSelectEventHandler(object sender, System.Data.DataRow SelectedRow);
}
