using System;
using System.ComponentModel;

namespace Primer.Common
{
	/// <summary>
	/// Raises events on each of their subscribers.
	/// </summary>
	public static class EventsHelper
	{
		/// <summary>
		/// Calls each method of the event's invocation list with args. A subscriber that is a
		/// control of another thread is called on its own thread.
		/// </summary>
		public static void RaiseEvent(Delegate theEvent, object[] args)
		{
			if (theEvent == null)
			{
				return;
			}
			foreach (Delegate sink in theEvent.GetInvocationList())
			{
				ISynchronizeInvoke synchronizer = sink.Target as ISynchronizeInvoke;
				if (synchronizer != null && synchronizer.InvokeRequired)
				{
					synchronizer.Invoke(sink, args);
				}
				else
				{
					sink.DynamicInvoke(args);
				}
			}
		}
	}
}
