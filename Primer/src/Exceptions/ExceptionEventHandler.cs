using System.Threading;

namespace Primer.Exceptions
{
	/// <summary>
	/// Handles an exception raised on a thread.
	/// </summary>
	public delegate void ExceptionEventHandler(object sender, ThreadExceptionEventArgs e);
}
