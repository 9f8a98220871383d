using System;

namespace Primer.Windows.Controls
{
	/// <summary>
	/// Summary description for InvalidatedEventHandler.
	/// </summary>
    public delegate void InvalidatedEventHandler(object sender, EventArgs e);
}
