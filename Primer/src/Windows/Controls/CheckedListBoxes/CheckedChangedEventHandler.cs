using System;

namespace Primer.Windows.Controls.CheckedListBoxes
{
	/// <summary>
	/// Summary description for CheckedChangedEventHandler.
	/// </summary>
    public delegate void CheckedChangedEventHandler(object sender, EventArgs e);
}
