/*
 * Holds the shared string constants of the launcher: the administrators group name, layout file
 * names, the authentication mode keywords, a mail setting element name, the action identifiers,
 * and the command-line switches for installing, uninstalling and debugging the service.
 */
namespace Primer.Windows.Launcher
{
	public class Constants
	{
		public const string ADMINISTRATORS_GROUPNAME="ADMINISTRATORS";
		public const string PILOT_DOCK_LAYOUT_FILE_NAME="DockLayout.xml";
		public const string PILOT_TAB_LAYOUT_FILE_NAME="TabLayout.xml";
       
        /// <summary>
        /// Settings.AuthenticationMode lowercases the configured value before comparing it with
        /// these four keywords, so they must stay lowercase; otherwise no value could match and
        /// that getter would throw.
        /// </summary>
        public const string PILOT_AUTHENTICATION_MODE_WINDOWS = "windows";
		public const string PILOT_AUTHENTICATION_MODE_APPLICATION="application";
		public const string PILOT_AUTHENTICATION_MODE_PROTOTYPE="prototype";
        public const string PILOT_AUTHENTICATION_MODE_SERVICE = "service";

		/// <summary>
		/// Equals the element name that Settings.SMTPServer reads under
		/// /Launcher/MailConfiguration.
		/// </summary>
		public const string PILOT_XML_SETTING_SMTPSERVER="SMTPServer";

        /// <summary>
        /// Each action identifier's value is the same text as its constant name.
        /// </summary>
        public const string ACTION_USERCHANGED = "ACTION_USERCHANGED";
		public const string ACTION_USERDATACHANGED = "ACTION_USERDATACHANGED";
		public const string ACTION_QUIT = "ACTION_QUIT";
		public const string ACTION_ALLOW_QUIT = "ACTION_ALLOW_QUIT";
		public const string ACTION_LANGUAGECHANGED = "ACTION_LANGUAGECHANGED";
		public const string ACTION_SUBSYSTEMS_INIT_COMPLETED = "ACTION_SUBSYSTEMS_INIT_COMPLETED";
		public const string ACTION_LANGUAGEDATACHANGED = "ACTION_LANGUAGEDATACHANGED";
		public const string ACTION_CUSTOMVIEWCHANGED = "ACTION_CUSTOMVIEWCHANGED";
		public const string ACTION_EDITUSERVIEW = "ACTION_EDITUSERVIEW";
		public const string ACTION_EDITDEFAULTVIEW = "ACTION_EDITDEFAULTVIEW";
		public const string ACTION_REMOTING_SERVER_CONNECTION_LOST = "ACTION_REMOTING_SERVER_CONNECTION_LOST";
        public const string ACTION_REMOTING_SERVER_CONNECTION_UP = "ACTION_REMOTING_SERVER_CONNECTION_UP";
        public const string ACTION_REMOTING_SERVER_CONNECTION_SHUT_DOWN = "ACTION_REMOTING_SERVER_CONNECTION_SHUT_DOWN";
        public const string ACTION_SERVICE_STARTED = "ACTION_SERVICE_STARTED";
        /// <summary>
        /// The switches come in long and short pairs: install, uninstall and debug.
        /// </summary>
        public const string CMD_ARGS_SERVICE_INSTALL_SHORT = "-i";
        public const string CMD_ARGS_SERVICE_INSTALL = "-install";
        public const string CMD_ARGS_SERVICE_UNINSTALL_SHORT = "-u";
        public const string CMD_ARGS_SERVICE_UNINSTALL = "-uninstall";
        public const string CMD_ARGS_SERVICE_DEBUG = "-debug";
        public const string CMD_ARGS_SERVICE_DEBUG_SHORT = "-d";
	}
}
