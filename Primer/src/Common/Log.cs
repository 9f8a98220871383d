using System;
using System.Diagnostics;

namespace Primer.Common
{
	/// <summary>
	/// Writes log entries: errors of a service to the local Application event log, the rest to
	/// the trace listeners.
	/// </summary>
	public static class Log
	{
		/// <summary>
		/// Event source of the entries written to the Application event log.
		/// </summary>
		public const string EVENTLOG_SOURCE = "Primer";
		private const string EVENTLOG_LOG = "Application";

		/// <summary>
		/// Writes the exception with its inner exceptions and stack traces as an error entry.
		/// </summary>
		public static void Log2LocalApplicationEventLog(Exception ex)
		{
			Log2LocalApplicationEventLog(Primer.Exceptions.ExceptionMethods.DumpExceptionInfo(ex), EventLogEntryType.Error);
		}

		/// <summary>
		/// Writes a message of the given type to the local Application event log, registering
		/// the source there first when it is missing.
		/// </summary>
		public static void Log2LocalApplicationEventLog(string message, EventLogEntryType type)
		{
			if (!EventLog.SourceExists(EVENTLOG_SOURCE))
			{
				EventLog.CreateEventSource(EVENTLOG_SOURCE, EVENTLOG_LOG);
			}
			EventLog.WriteEntry(EVENTLOG_SOURCE, message, type);
		}

		public static void Debug(string message)
		{
			Trace.WriteLine(message, LogLevelEnum.Debug.ToString());
		}

		public static void Warning(string message)
		{
			Trace.TraceWarning(message);
		}

		public static void Error(string message, Exception ex)
		{
			Trace.TraceError(message + Environment.NewLine + Primer.Exceptions.ExceptionMethods.DumpExceptionInfo(ex));
		}
	}
}
