/*
 * Declares a single logging call that records a message together with an exception.
 */
using System;

namespace Primer.Windows.Launcher
{
	public interface ILog
	{
		void Log(string msg, Exception ex);
	}
}
