/*
 * Extends ILog so that exception handling can also show an error to the user and show the last
 * error.
 */
using System;

namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Exception handling class
	/// </summary>
	public interface IExceptions: ILog
	{	
        void Show(string msg, System.Exception ex);
		bool Log2LocalEventLog
		{
			get;
		}

        void ShowLastError();
	}
}
