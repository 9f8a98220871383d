using System;
using Primer.Exceptions;
using IO = System.IO;

namespace Primer.Windows.Launcher
{
    /// <summary>
    /// <para>A class that contains all possible XPaths for the configuration files of the framework.</para>
    /// <para>See also <seealso cref="Settings.GetString(string)"/>
    /// <seealso cref="Settings.GetBoolean(string)"/>
    /// <seealso cref="Settings.GetDecimal(string)"/>
    /// <seealso cref="Settings.GetInt(string)"/></para>
    /// </summary>
    public sealed class XPath
    {
        /// <summary>
        /// XPath to the application configuration.
        /// </summary>
        public const String APPLICATIONCONFIGURATION = "/Launcher";


        // START /Launcher

        /// <summary>
        /// XPath to all system configurations.
        /// </summary>
        public const String SYSTEMS = "/Systems";

        /// <summary>
        /// XPath to the system configuration.
        /// </summary>
        public const String SYSTEM = "/System";

        /// <summary>
        /// XPath to the ID of a system element.
        /// </summary>
        public const String ID = "/ID";

        /// <summary>
        /// XPath to the system with the DefaultSystemID.
        /// </summary>
        public const String DEFAULTSYSTEMID = "/DefaultSystemID";

        /// <summary>
        /// XPath to the configuration of single instances.
        /// </summary>
        public const String SINGLEINSTANCE = "/SingleInstance";

        /// <summary>
        /// XPath to all subsystems within a System.
        /// </summary>
        public const String SUBSYSTEMS = "/SubSystems";

        /// <summary>
        /// XPath to one subsystem within a System.
        /// </summary>
        public const String SUBSYSTEM = "/SubSystem";

        /// <summary>
        /// XPath to Service.
        /// </summary>
        public const String SERVICE = "/Service";

        /// <summary>
        /// XPath to all database aliases.
        /// </summary>
        public const String DATABASEALIASES = "/DatabaseAliases";

        /// <summary>
        /// XPath to one database alias.
        /// </summary>
        public const String DATABASEALIAS = "/DatabaseAlias";

        /// <summary>
        /// XPath to the connection string.
        /// </summary>
        public const String CONNECTIONSTRING = "/ConnectionString";

        /// <summary>
        /// XPath to the test login xml element.
        /// </summary>
        public const String TESTLOGIN = "/TestLogin";

        /// <summary>
        /// XPath to information about the system.
        /// </summary>
        public const String INFO = "/Info";

        /// <summary>
        /// XPath to logging configuration.
        /// </summary>
        public const String LOGCONFIGURATION = "/LogConfiguration";

        /// <summary>
        /// XPath to the configuration of two enable or disable logging to the local Windows Event Log.
        /// </summary>
        public const String LOG2LOCALEVENTLOG = "/Log2LocalEventLog";

        /// <summary>
        /// XPath to the configuration of two enable or disable logging to the local file system.
        /// </summary>
        public const String LOG2FILE = "/Log2File";

        /// <summary>
        /// XPath to all loggers in the file.
        /// </summary>
        public const String LOGGERS = "/Loggers";
        
        /// <summary>
        /// XPath to the logger configuration.
        /// </summary>
        public const String LOGGER = "/Logger";

        /// <summary>
        /// XPath to the log level for a logger configuration.
        /// </summary>
        public const String LEVEL = "/Level";

        /// <summary>
        /// XPath to GUI configuration.
        /// </summary>
        public const String GUI = "/GUI";

        /// <summary>
        /// XPath to the MainForm position.
        /// </summary>
        public const String TOP = "/Top";

        /// <summary>
        /// XPath to the MainForm width.
        /// </summary>
        public const String WIDTH = "/Width";

        /// <summary>
        /// XPath to the MainForm position.
        /// </summary>
        public const String LEFT = "/Left";

        /// <summary>
        /// XPath to the MainForm height.
        /// </summary>
        public const String HEIGHT = "/Height";

        /// <summary>
        /// XPath to the WindowState.
        /// </summary>
        public const String WINDOWSTATE = "/WindowState";

        /// <summary>
        /// XPath to if the GUI has been enabled.
        /// </summary>
        public const String ENABLED = "/Enabled";

        /// <summary>
        /// XPath to the Splash form configuration.
        /// </summary>
        public const String SPLASH = "/Splash";

        /// <summary>
        /// XPath to the Splash form's image.
        /// </summary>
        public const String IMAGE = "/Image";

        /// <summary>
        /// XPath to the mimimum display time of the splash screen.
        /// </summary>
        public const String SPLASHIMAGETIME = "/MinDisplayTime";

        /// <summary>
        /// XPath to the Mail configuration.
        /// </summary>
        public const String MAILCONFIGURATION = "/MailConfiguration";

        /// <summary>
        /// XPath to the SMTP-Server name.
        /// </summary>
        public const String SMTPSERVER = "/SMTPServer";

        /// <summary>
        /// XPath to the receiver's e-mail address.
        /// </summary>
        public const String RECEIVER = "/Receiver";

        /// <summary>
        /// XPath to the sender's e-mail address.
        /// </summary>
        public const String SENDER = "/Sender";

        /// <summary>
        /// XPath to the configuration of database specific configurations.
        /// </summary>
        public const String DATABASECONFIGURATION = "/DatabaseConfiguration";

        /// <summary>
        /// XPath to the display name of a system.
        /// </summary>
        public const String DISPLAYNAME = "/DisplayName";

        /// <summary>
        /// XPath to the AuthenticationConfiguration.
        /// </summary>
        public const String AUTHENTICATIONCONFIGURATION = "/AuthenticationConfiguration";

        /// <summary>
        /// XPath to the Assembly name.
        /// </summary>
        public const String ASSEMBLYNAME = "/Assembly";

        /// <summary>
        /// XPath to the AuthenticationMode.
        /// </summary>
        public const String AUTHENTICATIONMODE = "/AuthenticationMode";

        /// <summary>
        /// XPath to default user.
        /// </summary>
        public const String DEFAULTUSER = "/DefaultUser";

        /// <summary>
        /// XPath to language configuration.
        /// </summary>
        public const String LANGUAGECONFIGURATION = "/LanguageConfiguration";

        /// <summary>
        /// XPath to the default language ID.
        /// </summary>
        public const String DEFAULTLANGUAGEID = "/DefaultLanguageID";

        /// <summary>
        /// XPath to the file name.
        /// </summary>
        public const String FILENAME = "/FileName";

        /// <summary>
        /// XPath to the database name.
        /// </summary>
        public const String DATABASE = "/Database";

        /// <summary>
        /// XPath to the name of the framework.
        /// </summary>
        public const String FRAMEWORK = "/Framework";

        /// <summary>
        /// XPath to server name.
        /// </summary>
        public const String SERVER = "/Server";

        /// <summary>
        /// XPath to the ListenOnTcpPort.
        /// </summary>
        public const String LISTENONTCPPORT = "/ListenOnTcpPort";

        /// <summary>
        /// XPath to the client configuration.
        /// </summary>
        public const String CLIENT = "/Client";

        /// <summary>
        /// XPath to the server connection configuration.
        /// </summary>
        public const String SERVERCONNECTION = "/ServerConnection";

        /// <summary>
        /// XPath to the protocol configuration.
        /// </summary>
        public const String PROTOCOL = "/Protocol";

        /// <summary>
        /// XPath to the address configuration.
        /// </summary>
        public const String ADDRESS = "/Address";

        /// <summary>
        /// XPath to the port configuration.
        /// </summary>
        public const String PORT = "/Port";

        /// <summary>
        /// XPath to the subscription configuration.
        /// </summary>
        public const String SUBSCRIPTION = "/Subscription";

        /// <summary>
        /// XPath to the holdtime configuration.
        /// </summary>
        public const String HOLDTIME = "/HoldTime";

        /// <summary>
        /// XPath to the waittime configuration.
        /// </summary>
        public const String WAITTIME = "/WaitTime";

        /// <summary>
        /// XPath to the progressbar configuration.
        /// </summary>
        public const String PROGRESSBAR = "/ProgressBar";

        /// <summary>
        /// XPath to the visible flag.
        /// </summary>
        public const String VISIBLE = "/Visible";

        /// <summary>
        /// XPath to the MTA configuration.
        /// </summary>
        public const String MTATHREAD = "/MTAThread";

        /// <summary>
        /// XPath to the web configuration.
        /// </summary>
        public const String WEB = "/Web";

        /// <summary>
        /// XPath to the logon page for the web application.
        /// </summary>
        public const String LOGONPAGE = "/LogonPage";

        /// <summary>
        /// XPath to the error page for the web application.
        /// </summary>
        public const String ERRORPAGE = "/ErrorPage";

        /// <summary>
        /// XPath to the setup configuration.
        /// </summary>
        public const String SETUPCONFIGURATION = "/SetupConfiguration";

        /// <summary>
        /// XPath to the setup element.
        /// </summary>
        public const String SETUP = "/Setup";

        /// <summary>
        /// XPath to the version.
        /// </summary>
        public const String VERSION = "/Version";

        /// <summary>
        /// XPath to the notify setup clients configuration.
        /// </summary>
        public const String NOTIFYCLIENTSONUPDATE = "/NotifyClientsOnUpdates";

        /// <summary>
        /// XPath to the number element.
        /// </summary>
        public const String NUMBER = "/Number";

        /// <summary>
        /// XPath to the parameters.
        /// </summary>
        public const String PARAMETERS = "/Parameters";

        // END /Launcher

        #region Constructors

        /// <summary>
        /// Private constructor.
        /// </summary>
        private XPath()
        {
        }

        #endregion
    }
}
