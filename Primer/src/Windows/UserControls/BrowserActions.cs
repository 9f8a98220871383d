using System;
using Primer.Windows.Launcher; 

namespace Primer.Windows.UserControls
{
	/// <summary>
	/// Summary description for BrowserActions.
	/// </summary>
	public delegate void BrowserAction(object sender, System.EventArgs e);
}
