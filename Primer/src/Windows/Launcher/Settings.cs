using System;
using System.Windows.Forms;
using System.Xml;
using System.Threading;

using UA=Primer.Common;
using Primer.Common;
using Primer.Common.XML;

namespace Primer.Windows.Launcher
{
	/// <summary>
	/// Static-only access to the launcher XML configuration. ConfigurationFileName must be set
	/// before any getter runs, because every read goes through xmlDocHelper, which only that setter
	/// creates.
	/// </summary>
	internal sealed class Settings
	{
		private static string LAUNCHER_XML_FILE_NAME;
		private static string LAUNCHER_XSD_FILE_NAME;
		private static XmlDocHelper xmlDocHelper;

		private Settings()
		{
			
		}

		#region XML Settings read methods

		/// <summary>
		/// Writes the in-memory document back to the current configuration file. Does nothing if no
		/// file name has been set yet.
		/// </summary>
		public static void CloseAndWrite()
		{
			if (xmlDocHelper != null)	
			{
                xmlDocHelper.Save(ConfigurationFileName);
			}
		}
        public static string ConfigurationFileName
        {
            get
            {
                return Settings.LAUNCHER_XML_FILE_NAME;
            }
            set
            {
                Settings.LAUNCHER_XML_FILE_NAME = value;
                // Setting the file name reloads the helper, so any SetValue changes made before
                // and not yet saved are dropped.
                Settings.xmlDocHelper = new XmlDocHelper(value);
            }
        }

		public static XmlNodeList XMLNodeList(string XPath) { return xmlDocHelper.XmlDoc.SelectNodes(XPath); }
        public static string ConfigurationSchemaFileName
        {
            get
            {
                return Settings.LAUNCHER_XSD_FILE_NAME;
            }
            set
            {
                Settings.LAUNCHER_XSD_FILE_NAME = value;
            }
        }

        /// <summary>
        /// Changes only the in-memory document. Call CloseAndWrite to keep the change on disk.
        /// </summary>
        public static void SetValue  (string parentXPath, string elementName, string value)
		{
		    xmlDocHelper.SetValue(parentXPath, elementName, value, false);
		}
		private static string GetSettingFromXMLFile(string XPath)
		{
		    return xmlDocHelper.GetValue(XPath);
		}
        /// <summary>
        /// Returns the DisplayName of the System whose ID matches, falling back to the id itself
        /// when none matches, and to an empty string for null.
        /// </summary>
        public static string DisplayNameForSystemID(string systemId)
        {
            if (systemId == null) return string.Empty;

            try
            {
                // XPath 1.0 literals have no escape character, so the id is wrapped in whichever
                // quote it does not contain. An id holding both kinds of quote still makes the
                // query fail.
                string quotedId = systemId.IndexOf('\'') < 0 ? "'" + systemId + "'" : "\"" + systemId + "\"";
                XmlNodeList l = xmlDocHelper.XmlDoc.SelectNodes("/Launcher/Systems/System[ID=" + quotedId + "]/DisplayName");
                if (l.Count > 0) return l[0].InnerText;
                else return systemId;
            }
            catch (NullReferenceException nre)
            {
                Log.Error("Failed to get display name for System with Id=" + systemId, nre);
                return systemId;
            }
        }

		public static string DefaultSystemId
		{
			get
			{
                // An empty or missing DefaultSystemID falls back to the ID of the first System in
                // the list.
                string _DefaultSystemId = GetSettingFromXMLFile("/Launcher/Systems/DefaultSystemID");
                if (_DefaultSystemId != null && _DefaultSystemId.Length > 0)
                {
                    return _DefaultSystemId;
                }
                else
                {
                    return GetSettingFromXMLFile("/Launcher/Systems/System/ID");
                }
			}
		}
		public static string DefaultUserName
		{
			get
			{
				// Normalised to upper case. A missing DefaultUser element makes ToUpper throw,
				// unless GetValue returns an empty string.
				return GetSettingFromXMLFile("/Launcher/AuthenticationConfiguration/DefaultUser").ToUpper();
			}
		}
        public static string LogOnPage
        {
            get
            {
                return GetSettingFromXMLFile("/Launcher/Web/LogonPage");
            }
        }
        public static string LoginImage
        {
            get
            {
                return GetSettingFromXMLFile("/Launcher/AuthenticationConfiguration/Image");
            }
        }
		private static string AuthenticationModeString
		{
			get
			{
				// Lower-cased so the value compares against the lower-case mode constants
				// regardless of how it is written in the file.
				return GetSettingFromXMLFile("/Launcher/AuthenticationConfiguration/AuthenticationMode").ToLower();
			}
		}

		public static AuthenticationModeEnum AuthenticationMode
		{
			get
			{
                AuthenticationModeEnum m = AuthenticationModeEnum.Application;
				string aMode=string.Empty;
				aMode=AuthenticationModeString;
				if (aMode == Constants.PILOT_AUTHENTICATION_MODE_APPLICATION)
				{
					m=AuthenticationModeEnum.Application;
				}
				else if (aMode == Constants.PILOT_AUTHENTICATION_MODE_WINDOWS)
				{
					m=AuthenticationModeEnum.Windows;
				}
				else if (aMode == Constants.PILOT_AUTHENTICATION_MODE_PROTOTYPE)
				{
                    m = AuthenticationModeEnum.Prototype;
				}
                else if (aMode == Constants.PILOT_AUTHENTICATION_MODE_SERVICE)
                {
                    m = AuthenticationModeEnum.Service;
                }
                else 
                {
                    // Any unrecognised mode, including an empty one, stops the read instead of
                    // falling back to Application.
                    throw new Exception("Invalid authentication mode setting found in configuration file for the application, <AuthenticationMode> = " + aMode);
                }
				return m;
			}
		}
        public static string DeliveryVersion
        {
            get
            {
                return GetSettingFromXMLFile("/Launcher/SetupConfiguration/Client/Version/Number");
            }
        }
		public static string SetupFileName
		{
			get
			{
				return GetSettingFromXMLFile("/Launcher/SetupConfiguration/Client/Setup/FileName");
			}
		}
		public static string SetupParameters
		{
			get
			{
				return GetSettingFromXMLFile("/Launcher/SetupConfiguration/Client/Setup/Parameters");
			}
		}
		public static string SetupVersionFileName
		{
			get
			{
				return GetSettingFromXMLFile("/Launcher/SetupConfiguration/Server/Version/FileName");
			}
		}
		public static bool NotifyClientsOnUpdate
		{
			get
			{
                string s=GetSettingFromXMLFile("/Launcher/SetupConfiguration/Server/Version/NotifyClientsOnUpdates");
				// A missing or empty value means notify (true). Text that is not "true" or "false"
				// throws FormatException.
				return (s==null || s=="" ? true : Convert.ToBoolean(s));
			}
		}
		public static string SMTPServer
		{
			get
			{
				return GetSettingFromXMLFile("/Launcher/MailConfiguration/SMTPServer");
			}
        }

        public static string SendTo
        {
            get
            {
                return GetSettingFromXMLFile("/Launcher/MailConfiguration/Receiver");
            }
        }

        public static string Sender
        {
            get
            {
                return GetSettingFromXMLFile("/Launcher/MailConfiguration/Sender");
            }
        }
		public static bool SingleInstance
		{
			get
			{
				try
				{
					// Missing, empty or unparsable values all give false, so a broken entry never
					// blocks a second instance.
					string s=GetSettingFromXMLFile("/Launcher/SingleInstance");
					if (s!=null && s.Length>0) 
					{
						return Convert.ToBoolean(s);
					}
					else
					{
						return false;
					}
				}
				catch
				{
					return false;
				}
			}
		}
		public static bool LanguageEnabled
		{
			get
			{
				try
				{
					string aLanguageEnabled=GetSettingFromXMLFile("/Launcher/LanguageConfiguration/Enabled");
					if (aLanguageEnabled!=null && aLanguageEnabled.Trim().Length>0) 
					{
						return Convert.ToBoolean(aLanguageEnabled.Trim());
					}
					else
					{
						return false;
					}
				}
				catch(Exception e)
				{
					Log.Error("An error occured when reading the language enabled value from the configuration file",e);
					return false;
				}
			}
		}
		public static int LanguageID
		{
			get
			{
				return Convert.ToInt32(GetSettingFromXMLFile("/Launcher/LanguageConfiguration/DefaultLanguageID"));
			}
		}
		public static string LanguageFileName
		{
			get
			{
				return GetSettingFromXMLFile("/Launcher/LanguageConfiguration/FileName");
			}
		}
		public static string ServiceAssemblyFileName
		{
			get
			{
                string s = GetSettingFromXMLFile("/Launcher/Service/Assembly");
                // A bare file name with no backslash is resolved against the entry path. Any value
                // containing a backslash is used as given.
                if (s != null && s.Length > 0 && -1 == s.IndexOf('\\'))
                {
                    s = Common.Process.EntryPath + s;
                }
                return s;
			}
		}
		public static ApartmentState ApartmentState
		{
			get
			{
				try
				{
                    string MTAThread = GetSettingFromXMLFile("/Launcher/Service/MTAThread");
					// Only an explicit false selects STA. Missing, empty or invalid values give
					// MTA.
					if (MTAThread != null && MTAThread.Length>0 && Convert.ToBoolean(MTAThread)==false)
					{
						return ApartmentState.STA;
					}
					else
					{
						return ApartmentState.MTA;
					}
				}
				catch(Exception e)
				{
                    Log.Error("An error occured while retreiving the apartment state setting from the configuration file. The default value for this service is MTA apartment state and will be used for this instance.", e);
					return ApartmentState.MTA;
				}
			}
		}
		public static FormWindowState WindowState
		{
			get
			{
				return UA.FormMethods.WindowState(GetSettingFromXMLFile("/Launcher/GUI/WindowState"));
			}
		}
        public static bool LoadDatabaseInfo
        {
            get
            {
                string loadDBInfo = GetSettingFromXMLFile("/Launcher/DatabaseConfiguration/Enabled");
                // Unlike most switches here, a missing or empty Enabled value turns database
                // loading on.
                return (loadDBInfo == null || loadDBInfo.Length <= 0 ? true : Convert.ToBoolean(loadDBInfo));
            }
        }
		public static string GUIAssemblyName
		{
			get
			{
				return GetSettingFromXMLFile("/Launcher/GUI/Assembly");
			}
		}
        public static string AuthenticationAssemblyName
        {
            get
            {
                return GetSettingFromXMLFile("/Launcher/AuthenticationConfiguration/Assembly");
            }
        }
		public static bool Log2LocalEventLog
		{
			get
			{
                bool s = false;
				try
				{
                    string sLL = null;
                    sLL = GetSettingFromXMLFile("/Launcher/LogConfiguration/Log2LocalEventLog");
                    if (sLL != null && sLL.Length > 0)
                    {
                        s = Convert.ToBoolean(sLL.ToLower());
                    }
				}
				catch
				{
					s=false;
				}
				return s;
			}
		}
		public static LogLevelEnum LogLevel
		{
			get
			{
                // Unknown or missing levels fall back to Error. The empty catch also swallows any
                // failure of the Debug log call.
                LogLevelEnum l = LogLevelEnum.Error;
				try
				{
					string sLevel=GetSettingFromXMLFile("/Launcher/LogConfiguration/Level");
					if (sLevel!=null && sLevel.Length>0)
					{
						switch(sLevel.ToLower()) 
						{
							case "warning":
								l=LogLevelEnum.Warning;							
								break;
							case "info":
								l=LogLevelEnum.Info;							
								break;
							case "error":
								l=LogLevelEnum.Error;							
								break;
							case "debug":
                                l = LogLevelEnum.Debug;
								break;
							default :
								l=LogLevelEnum.Error;							
								break;
						}
					}
                    Log.Debug("Log Level set to: " + l.ToString());
				}
				catch
				{
				}
				return l;;
			}
		}
		public static bool FrameworkLogging
		{
			get
			{
				// Framework logging defaults to on when the entry is missing or invalid, whereas
				// Log2File logging defaults to off.
				bool sL=true;
				try
				{
					string sLevel=GetSettingFromXMLFile("/Launcher/LogConfiguration/Framework/Enabled");
					if (sLevel!=null && sLevel.Length>0)
					{
						sL=Convert.ToBoolean(sLevel.ToLower());
					}
				}
				catch
				{
				}
				return sL;
			}
		}
        public static string FrameworkLoggingFileName
        {
            get
            {
                string s=string.Empty;
                try
                {
                    s = GetSettingFromXMLFile("/Launcher/LogConfiguration/Framework/FileName");
                    if (s != null && s.Length > 0 && -1 == s.IndexOf('\\'))
                    {
                        s = Common.Process.EntryPath + s;
                    }
                }
                catch
                {
                }
                return s;
            }
        }
		public static bool Logging
		{
			get
			{
				bool sL=false;
				try
				{
					string sLevel=GetSettingFromXMLFile("/Launcher/LogConfiguration/Log2File/Enabled");
					if (sLevel!=null && sLevel.Length>0)
					{
						sL=Convert.ToBoolean(sLevel.ToLower());
					}
				}
				catch
				{
				}
				return sL;
			}
		}
		public static string LoggingFileName
		{
			get
			{
				// The default is relative to the working directory, not to the entry path. A null
				// setting throws inside the try and leaves this default in place.
				string f="Launcher.log";
				try
				{
					string sLevel=GetSettingFromXMLFile("/Launcher/LogConfiguration/Log2File/FileName");
                    if (sLevel != null && sLevel.Length > 0 && -1 == sLevel.IndexOf('\\'))
                    {
                        sLevel = Common.Process.EntryPath + sLevel;
                    }
					if (sLevel.Length>0) 
					{
						f=sLevel;
					}
				}
				catch
				{
				}
				return f;
			}
		}
		public static bool ProgressBarVisible
		{
			get
			{
                string visible = GetSettingFromXMLFile("/Launcher/GUI/ProgressBar/Visible");
                // Missing or empty means hidden. Text other than true or false throws, because
                // this getter has no catch.
                return (visible != null && visible != "" && Convert.ToBoolean(visible) == true);
			}
		}
		public static bool GUIEnabled
		{
			get
			{
                string g = GetSettingFromXMLFile("/Launcher/GUI/Enabled");
                return (g != null && g != "" && Convert.ToBoolean(g));
			}
		}
		public static string SplashFileName
		{
			get
			{
				return GetSettingFromXMLFile("/Launcher/GUI/Splash/Image");
			}
		}
		public static int SplashImageTime
		{
			get
			{
                string SplashImageToDisplay = GetSettingFromXMLFile("/Launcher/GUI/Splash/MinDisplayTime");
                if (SplashImageToDisplay != null && SplashImageToDisplay != "") return Convert.ToInt32(SplashImageToDisplay);
                // Minimum splash time in milliseconds when none is configured. A non-numeric value
                // throws FormatException.
                return 2000;
			}
		}
		public static int GUIPositionLeft
		{
			get
			{
                string left = GetSettingFromXMLFile("/Launcher/GUI/Left");
                if (left != null && left != "") return Convert.ToInt32(left);
				return 0;
			}
		}
		public static int GUIPositionTop
		{
			get
			{
                string tp = GetSettingFromXMLFile("/Launcher/GUI/Top");
                if (tp != null && tp != "") return Convert.ToInt32(tp);
				return 0;
			}
		}
		public static int GUIWidth
		{
			get
			{
                string width = GetSettingFromXMLFile("/Launcher/GUI/Width");
                if (width != null && width != "") return Convert.ToInt32(width);
				// Default window size is 800 by 600, used only when Width or Height is missing or
				// empty.
				return 800;
			}
		}
		public static int GUIHeight
		{
			get
			{
                string height = GetSettingFromXMLFile("/Launcher/GUI/Height");
                if (height != null && height != "") return Convert.ToInt32(height);
				return 600;
			}
		}
		#endregion

	}
}
