using System.Diagnostics;

namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// The adapter's event source in the Application event log, registered by the installer.
    /// </summary>
    public static class LogHelper
    {
        public const string EVENTSOURCE = Primer.Common.Log.EVENTLOG_SOURCE;
        private const string EVENTLOG = "Application";

        public static void CreateEventSource()
        {
            if (!EventLog.SourceExists(EVENTSOURCE))
                EventLog.CreateEventSource(EVENTSOURCE, EVENTLOG);
        }

        public static void DeleteEventSource()
        {
            if (EventLog.SourceExists(EVENTSOURCE))
                EventLog.DeleteEventSource(EVENTSOURCE);
        }
    }
}
