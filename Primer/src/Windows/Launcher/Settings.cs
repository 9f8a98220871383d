/*
 * Reads the launcher configuration from one XML file through static properties and lets a few
 * values be written back. Assigning ConfigurationFileName creates the shared XmlDocHelper. Every
 * read, SetValue and XMLNodeList go through that helper, so the file name must be assigned before
 * anything else is used. CloseAndWrite saves the document to the same file. Each property queries
 * the document on every access and maps missing or empty values to a default. Some properties
 * catch conversion errors and fall back to a default, while others let the Convert exception reach
 * the caller.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Threading;

using Primer.Common;
using Primer.Common.XML;

namespace Primer.Windows.Launcher
{
	internal sealed class Settings
	{
		/// <summary>
		/// The path the document was loaded from; CloseAndWrite saves back to this same path.
		/// </summary>
		private static string configurationFileName;
		private static string configurationSchemaFileName;
		/// <summary>
		/// Null until ConfigurationFileName is first assigned, and replaced with a new helper on
		/// every later assignment.
		/// </summary>
		private static XmlDocHelper xmlDocHelper;

		/// <summary>
		/// Private so the class is used only through its static members.
		/// </summary>
		private Settings()
		{
			
		}

		#region XML Settings read methods

		/// <summary>
		/// Does nothing if no configuration file was ever assigned, because the helper is still
		/// null then.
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
                return Settings.configurationFileName;
            }
            set
            {
                Settings.configurationFileName = value;
                // The previous helper is dropped here without being saved, so call CloseAndWrite
                // first to keep any SetValue changes made to it.
                Settings.xmlDocHelper = new XmlDocHelper(value);
            }
        }

		/// <summary>
		/// Runs any XPath against the raw loaded document; it throws NullReferenceException if no
		/// configuration file has been assigned yet.
		/// </summary>
		public static XmlNodeList XMLNodeList(string XPath) { return xmlDocHelper.XmlDoc.SelectNodes(XPath); }
        /// <summary>
        /// Only stored here; nothing in this class reads the schema file name.
        /// </summary>
        public static string ConfigurationSchemaFileName
        {
            get
            {
                return Settings.configurationSchemaFileName;
            }
            set
            {
                Settings.configurationSchemaFileName = value;
            }
        }

        /// <summary>
        /// Writes through the shared helper; CloseAndWrite is what saves the document to
        /// ConfigurationFileName.
        /// </summary>
        public static void SetValue  (string parentXPath, string elementName, string value)
		{
		    xmlDocHelper.SetValue(parentXPath, elementName, value, false);
		}
		/// <summary>
		/// Every property getter below reads through this method, so each one checks for both null
		/// and empty results.
		/// </summary>
		private static string GetSettingFromXMLFile(string XPath)
		{
		    return xmlDocHelper.GetValue(XPath);
		}
        public static string DisplayNameForSystemID(string systemId)
        {
            // A null id gives an empty string rather than the id itself.
            if (systemId == null) return string.Empty;

            try
            {
                // XPath 1.0 string literals cannot escape quotes, so the id is wrapped in single
                // quotes unless it contains one; for example, O'Neil becomes "O'Neil".
                string quotedId = systemId.IndexOf('\'') < 0 ? "'" + systemId + "'" : "\"" + systemId + "\"";
                XmlNodeList nodes = xmlDocHelper.XmlDoc.SelectNodes("/Launcher/Systems/System[ID=" + quotedId + "]/DisplayName");
                // Only the first matching DisplayName is used, and an unknown id falls back to the
                // id itself.
                if (nodes.Count > 0) return nodes[0].InnerText;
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
                // An explicit DefaultSystemID wins; if it is missing or empty, the System/ID path
                // under Systems is read instead.
                string defaultSystemId = GetSettingFromXMLFile("/Launcher/Systems/DefaultSystemID");
                if (defaultSystemId != null && defaultSystemId.Length > 0)
                {
                    return defaultSystemId;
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
				// The result is upper-cased with no null check, unlike most other getters here.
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
				// Lowercased so that a value such as "Windows" still matches the lowercase
				// constants.
				return GetSettingFromXMLFile("/Launcher/AuthenticationConfiguration/AuthenticationMode").ToLower();
			}
		}

		public static AuthenticationModeEnum AuthenticationMode
		{
			get
			{
                // This initial value is always replaced by a branch below or the throw, so an
                // unrecognised mode such as "kerberos" fails instead of defaulting.
                AuthenticationModeEnum mode = AuthenticationModeEnum.Application;
				string aMode=AuthenticationModeString;
				if (aMode == Constants.PILOT_AUTHENTICATION_MODE_APPLICATION)
				{
					mode=AuthenticationModeEnum.Application;
				}
				else if (aMode == Constants.PILOT_AUTHENTICATION_MODE_WINDOWS)
				{
					mode=AuthenticationModeEnum.Windows;
				}
				else if (aMode == Constants.PILOT_AUTHENTICATION_MODE_PROTOTYPE)
				{
                    mode = AuthenticationModeEnum.Prototype;
				}
                else if (aMode == Constants.PILOT_AUTHENTICATION_MODE_SERVICE)
                {
                    mode = AuthenticationModeEnum.Service;
                }
                else 
                {
                    throw new Exception("Invalid authentication mode setting found in configuration file for the application, <AuthenticationMode> = " + aMode);
                }
				return mode;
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
				// Missing or empty means true; otherwise Convert.ToBoolean accepts only "true" or
				// "false" in any case, and throws FormatException for values such as "yes".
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
				// Any failure, including an unparsable value, yields false.
				try
				{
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
					// The value is trimmed, so whitespace around "true" is tolerated.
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
				// Convert.ToInt32 returns 0 for null, but throws FormatException for an empty or
				// non-numeric value.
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
                // A bare file name with no backslash is prefixed with Common.Process.EntryPath,
                // for example "Service.dll" becomes EntryPath + "Service.dll"; a value containing
                // a backslash is used unchanged.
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
                    string mtaThread = GetSettingFromXMLFile("/Launcher/Service/MTAThread");
					// Only an explicit false selects STA; a missing, empty or true value gives
					// MTA, and an unparsable value is logged and also gives MTA.
					if (mtaThread != null && mtaThread.Length>0 && Convert.ToBoolean(mtaThread)==false)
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
				return FormMethods.WindowState(GetSettingFromXMLFile("/Launcher/GUI/WindowState"));
			}
		}
        public static bool LoadDatabaseInfo
        {
            get
            {
                string loadDBInfo = GetSettingFromXMLFile("/Launcher/DatabaseConfiguration/Enabled");
                // Missing or empty means true; an invalid value throws from Convert.ToBoolean.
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
                bool enabled = false;
				try
				{
                    string sEnabled = GetSettingFromXMLFile("/Launcher/LogConfiguration/Log2LocalEventLog");
                    if (sEnabled != null && sEnabled.Length > 0)
                    {
                        enabled = Convert.ToBoolean(sEnabled.ToLower());
                    }
				}
				catch
				{
					enabled=false;
				}
				return enabled;
			}
		}
		public static LogLevelEnum LogLevel
		{
			get
			{
                // Unknown level names map to Error, and any exception is swallowed, so the result
                // falls back to Error.
                LogLevelEnum level = LogLevelEnum.Error;
				try
				{
					string sLevel=GetSettingFromXMLFile("/Launcher/LogConfiguration/Level");
					if (sLevel!=null && sLevel.Length>0)
					{
						switch(sLevel.ToLower()) 
						{
							case "warning":
								level=LogLevelEnum.Warning;							
								break;
							case "info":
								level=LogLevelEnum.Info;							
								break;
							case "error":
								level=LogLevelEnum.Error;							
								break;
							case "debug":
                                level = LogLevelEnum.Debug;
								break;
							default :
								level=LogLevelEnum.Error;							
								break;
						}
					}
                    Log.Debug("Log Level set to: " + level.ToString());
				}
				catch
				{
				}
				return level;
			}
		}
		public static bool FrameworkLogging
		{
			get
			{
				// Defaults to true, unlike Logging, which defaults to false; parse errors keep the
				// default.
				bool enabled=true;
				try
				{
					string sEnabled=GetSettingFromXMLFile("/Launcher/LogConfiguration/Framework/Enabled");
					if (sEnabled!=null && sEnabled.Length>0)
					{
						enabled=Convert.ToBoolean(sEnabled.ToLower());
					}
				}
				catch
				{
				}
				return enabled;
			}
		}
        public static string FrameworkLoggingFileName
        {
            get
            {
                // Stays empty when the lookup throws; bare names get the same EntryPath prefix as
                // ServiceAssemblyFileName.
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
				bool enabled=false;
				try
				{
					string sEnabled=GetSettingFromXMLFile("/Launcher/LogConfiguration/Log2File/Enabled");
					if (sEnabled!=null && sEnabled.Length>0)
					{
						enabled=Convert.ToBoolean(sEnabled.ToLower());
					}
				}
				catch
				{
				}
				return enabled;
			}
		}
		public static string LoggingFileName
		{
			get
			{
				// The fallback is a relative name with no EntryPath prefix.
				string fileName="Launcher.log";
				try
				{
					string sFileName=GetSettingFromXMLFile("/Launcher/LogConfiguration/Log2File/FileName");
                    if (sFileName != null && sFileName.Length > 0 && -1 == sFileName.IndexOf('\\'))
                    {
                        sFileName = Common.Process.EntryPath + sFileName;
                    }
					// If the setting is missing, sFileName is null and this line throws
					// NullReferenceException, which the empty catch absorbs, so "Launcher.log" is
					// returned.
					if (sFileName.Length>0) 
					{
						fileName=sFileName;
					}
				}
				catch
				{
				}
				return fileName;
			}
		}
		public static bool ProgressBarVisible
		{
			get
			{
                string visible = GetSettingFromXMLFile("/Launcher/GUI/ProgressBar/Visible");
                // Missing or empty means false, but an invalid value throws because nothing
                // catches it.
                return (visible != null && visible != "" && Convert.ToBoolean(visible) == true);
			}
		}
		public static bool GUIEnabled
		{
			get
			{
                string enabled = GetSettingFromXMLFile("/Launcher/GUI/Enabled");
                return (enabled != null && enabled != "" && Convert.ToBoolean(enabled));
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
                string minDisplayTime = GetSettingFromXMLFile("/Launcher/GUI/Splash/MinDisplayTime");
                if (minDisplayTime != null && minDisplayTime != "") return Convert.ToInt32(minDisplayTime);
                // Used when the setting is missing or empty; a non-numeric value throws from
                // Convert.ToInt32.
                return 2000;
			}
		}
		public static int GUIPositionLeft
		{
			// With nothing configured the window position is 0,0 and, per the two getters below,
			// the size is 800 by 600; non-numeric values throw.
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
                string top = GetSettingFromXMLFile("/Launcher/GUI/Top");
                if (top != null && top != "") return Convert.ToInt32(top);
				return 0;
			}
		}
		public static int GUIWidth
		{
			get
			{
                string width = GetSettingFromXMLFile("/Launcher/GUI/Width");
                if (width != null && width != "") return Convert.ToInt32(width);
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
