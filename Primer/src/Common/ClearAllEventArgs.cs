using System;

namespace Primer.Common
{
	/// <summary>
	/// Event data telling the controls that get it to clear their contents.
	/// </summary>
	public class ClearAllEventArgs : EventArgs
	{
	}
}
