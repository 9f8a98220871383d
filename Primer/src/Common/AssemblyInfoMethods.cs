using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Primer.Exceptions;

namespace Primer.Common
{
	/// <summary>
	/// Metoder för att hämta information om assemblies och typer.
	/// </summary>
	public sealed class AssemblyInfoMethods
	{
		/// <summary>
		/// Returned by GetServicePackVersionInfoForNETFramework when the lookup throws or the enum
		/// value has no branch. An empty string instead means the registry value was null.
		/// NETFrameworkVersionInfo leaves out both.
		/// </summary>
		public const string UNKNOWN = "Unknown";

		/// <summary>
		/// These flags are set only by GetRemotingConfigurationClient and read by
		/// GetRemotingConfigurationServer. Server output therefore depends on the flags from the
		/// most recent client call in this process, so generate the client config first when any
		/// flag matters.
		/// </summary>
		private static bool DBLogin;
		private static bool Language;
		private static bool Priv;
		private static bool CustomView;

		/// <summary>
		/// Privat konstruktor förhindrar instansiering av klassen.
		/// </summary>
		private AssemblyInfoMethods() {}

		/// <summary>
		/// Gets all types defined in the specified assembly (dll).
		/// </summary>
		/// <param name="assemblyName"></param>
		/// <returns></returns>
		public static Type[] GetTypesFromAssebly(string assemblyName)
		{
			Type[] types;
			// If any type fails to load, the whole call ends with a PException and no partial type
			// list is returned.
			try
			{
				Assembly assembly	= Assembly.LoadFrom(assemblyName);
				types				= assembly.GetTypes();
			}
			catch(ReflectionTypeLoadException reflectionTypeLoadException)
			{
				types						= reflectionTypeLoadException.Types;
				Exception[] loaderExps	= reflectionTypeLoadException.LoaderExceptions;

				// This starts as null, and += treats null as empty, so the text ends up as the
				// loader exceptions, one per line.
				string strExceptions = null;
				foreach(Exception exp in loaderExps)
				{
					strExceptions +=	exp.ToString() + Environment.NewLine;
				}

				// The ReflectionTypeLoadException is kept as the inner exception, and its loader
				// messages are also copied into the text.
				throw new PException("The assembly " + assemblyName + " is probably compiled with references to another version of the ALMELIX Primer. The type loader is unable to load the correct version of types from the assembly: " +
									Environment.NewLine + strExceptions, reflectionTypeLoadException);
			}
			return types;
		}
		/// <summary>
		/// Checkar hos huruvida en assembly innehåller en klass vars basklass heter ett viss namn. 
		/// Tanken är att man då klassen heter exempelvis BaseLogger så vet man att assemblyn är en loggklass.
		/// </summary>
		/// <param name="assemblyName"></param>
		/// <param name="baseTypeName"></param>
		/// <returns></returns>
		public static bool ContainsBaseTypeName(string assemblyName, string baseTypeName)
		{
			// A missing file gives false without loading anything.
			if(File.Exists(assemblyName))
			{
				foreach(Type type in GetTypesFromAssebly(assemblyName))
				{
					// Only the direct base type's simple Name is compared, so the namespace is
					// ignored and grandparent classes never match. BaseType is null for interfaces
					// and System.Object.
					if(type!=null)
						if(type.BaseType!=null)
							if(type.BaseType.Name==baseTypeName)
								return true;
				}
				return false;
			}
			else
				return false;
		}
		
		/// <summary>
		/// Get Server config data for all PService Assemblies. 
		/// </summary>
		/// <param name="AssemblyName"></param>
		/// <param name="protocol"></param>
		/// <param name="server"></param>
		/// <param name="port"></param>
		/// <param name="limitURI"></param>
		/// <param name="delimiter"></param>
		/// <returns></returns>
		public static string GetRemotingConfigurationServer(string[] AssemblyName, string protocol, string server, string port, bool limitURI, char delimiter)
		{
			string configurationData = string.Empty;
			int iCount = AssemblyName.Length;
			// Output is the head, then one block per existing file, then the tail. The tail closes
			// the elements the head opens, so entries must go in between.
			configurationData += GetServiceConfigHead();
			for(int i = 0; i < iCount; i++)
			{
				// Paths that do not exist are skipped without any output.
				if(File.Exists(AssemblyName[i]))
				{
					// Reduce the path to a bare assembly name: C:\bin\Orders.dll becomes Orders.
					// Only the spellings .dll and .DLL are removed, and only backslash separates
					// folders.
					string assemblyName = AssemblyName[i].Replace(".dll", "");
					assemblyName = assemblyName.Replace(".DLL", "");
					string[] pathNameSplit = assemblyName.Split('\\');
					if(pathNameSplit.Length > 0)
						assemblyName = pathNameSplit[pathNameSplit.Length - 1];
					configurationData += GetXMLCommentRowForFileName(assemblyName);
					Type[] types = GetTypesFromAssebly(AssemblyName[i]);
					// A type is exposed when its direct base is named DataAccessor or
					// MarshalByRefObject, or is named DataAccessorWithOutputParams and the type is
					// public. Each entry is SingleCall. Its objectUri must equal the last segment
					// of the client url, so both configs need the same limitURI and delimiter.
					foreach(Type type in types)
					{
						//If the object is to be serializable that is inherit from DataAccessorWithOutputParams add it
						if(type!=null)
							if(type.BaseType!=null)
								if(type.BaseType.Name=="DataAccessor" || type.BaseType.Name == "MarshalByRefObject" || type.BaseType.Name == "MarshalByRefObject" || (type.BaseType.Name == "DataAccessorWithOutputParams" && type.IsPublic))
								{
									//If Primer.Server then check if service should be added to server config
									if(DBLogin || Priv || Language || CustomView)
									{
										// This is an exact, case-sensitive match. With any flag
										// set, Primer.Server contributes only types whose name
										// starts with the prefix of an enabled flag; other
										// assemblies are listed in full.
										if(assemblyName == "Primer.Server")
										{
											if(DBLogin && type.Name.StartsWith("ConnectionStringBroker"))
												configurationData += "\t\t\t\t" + string.Format("<wellknown mode=\"SingleCall\" type=\"{0}, {1}\" objectUri=\"{2}\"/> ", type.Namespace + "." + type.Name, assemblyName, LimitURI(type.Name, limitURI, delimiter)) + Environment.NewLine;
											if(Priv && type.Name.StartsWith("SecurityService"))
												configurationData += "\t\t\t\t" + string.Format("<wellknown mode=\"SingleCall\" type=\"{0}, {1}\" objectUri=\"{2}\"/> ", type.Namespace + "." + type.Name, assemblyName, LimitURI(type.Name, limitURI, delimiter)) + Environment.NewLine;
											if(Language && type.Name.StartsWith("LanguageService"))
												configurationData += "\t\t\t\t" + string.Format("<wellknown mode=\"SingleCall\" type=\"{0}, {1}\" objectUri=\"{2}\"/> ", type.Namespace + "." + type.Name, assemblyName, LimitURI(type.Name, limitURI, delimiter)) + Environment.NewLine;
											if(CustomView && type.Name.StartsWith("CustomViewService"))
												configurationData += "\t\t\t\t" + string.Format("<wellknown mode=\"SingleCall\" type=\"{0}, {1}\" objectUri=\"{2}\"/> ", type.Namespace + "." + type.Name, assemblyName, LimitURI(type.Name, limitURI, delimiter)) + Environment.NewLine;
										}
										else
											configurationData += "\t\t\t\t" + string.Format("<wellknown mode=\"SingleCall\" type=\"{0}, {1}\" objectUri=\"{2}\"/> ", type.Namespace + "." + type.Name, assemblyName, LimitURI(type.Name, limitURI, delimiter)) + Environment.NewLine;
									}
									else
										configurationData += "\t\t\t\t" + string.Format("<wellknown mode=\"SingleCall\" type=\"{0}, {1}\" objectUri=\"{2}\"/> ", type.Namespace + "." + type.Name, assemblyName, LimitURI(type.Name, limitURI, delimiter)) + Environment.NewLine;
								}
					}
					// A blank line is added between blocks based on array position, not on how
					// many files were actually written.
					if(i < (iCount - 1))
						configurationData += Environment.NewLine;
				}
			}
			configurationData += GetServiceConfigTail(server, port, protocol);
			return configurationData;
		}
		/// <summary>
		/// Gets head elements of Server config file
		/// </summary>
		/// <returns></returns>
		private static string GetServiceConfigHead()
		{
			// The server file also carries a client section that holds only a commented sample
			// entry.
			return "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + Environment.NewLine +
				"<configuration>" + Environment.NewLine +
				"\t<system.runtime.remoting>" + Environment.NewLine +
				"\t<customErrors mode=\"off\"/>" +
				"\t<!-- DO NOT REMOVE OR ALTER THIS LINE. This setting allows custom exceptions to be sent over the network-->" + Environment.NewLine +
				"\t\t<application>" + Environment.NewLine +
				"\t\t\t<client>" + Environment.NewLine + 
				"\t\t\t\t<!-- <wellknown type=\"NameSpace.NameSpace.ClassName,AssemblyName\" url=\"tcp://ServerHostName:PortNumber/ClassName\" /> -->" + Environment.NewLine +
				"\t\t\t</client> " + Environment.NewLine +
				"\t\t\t<service>" + Environment.NewLine;
		}
		/// <summary>
		/// Gets tail elements of Server config file
		/// </summary>
		/// <param name="server"></param>
		/// <param name="port"></param>
		/// <param name="protocol"></param>
		/// <returns></returns>
		private static string GetServiceConfigTail(string server, string port, string protocol)
		{
			string ret = string.Empty;
			ret += "\t\t\t</service>" + Environment.NewLine;
			ret += "\t\t\t<channels>" + Environment.NewLine;
			// Example with server srv01, protocol tcp and port 8085: <channel name="srv01"
			// ref="tcp" port="8085">.
			ret += "\t\t\t\t<channel name=\"" + server + "\" ref=\"" + protocol + "\" port=\"" + port + "\">" + Environment.NewLine;
			ret += "\t\t\t\t\t<clientProviders>" + Environment.NewLine;
			ret += "\t\t\t\t\t\t<formatter ref=\"binary\" /> " + Environment.NewLine;
			ret += "\t\t\t\t\t</clientProviders>" + Environment.NewLine;
			ret += "\t\t\t\t\t<serverProviders>" + Environment.NewLine;
			//Low: the generated client config opens no channel for callbacks, so its clients send no object references or delegates
			ret += "\t\t\t\t\t\t<formatter ref=\"binary\" typeFilterLevel=\"Low\" /> " + Environment.NewLine;
			ret += "\t\t\t\t\t</serverProviders>" + Environment.NewLine;
			ret += "\t\t\t\t</channel>" + Environment.NewLine;
			ret += "\t\t\t</channels>" + Environment.NewLine;
			ret += "\t\t</application>" + Environment.NewLine;
			ret += "\t</system.runtime.remoting>" + Environment.NewLine;
			ret += "</configuration>" + Environment.NewLine;
			return ret;
		}
		/// <summary>
		/// Get Client config data for all PService Assemblies. 
		/// </summary>
		/// <param name="AssemblyName"></param>
		/// <param name="protocol"></param>
		/// <param name="server"></param>
		/// <param name="port"></param>
		/// <param name="checkedDBLogin"></param>
		/// <param name="checkedLanguage"></param>
		/// <param name="checkedPriv"></param>
		/// <param name="checkedCustomView"></param>
		/// <param name="limitURI"></param>
		/// <param name="delimiter"></param>
		/// <returns></returns>
		public static string GetRemotingConfigurationClient(string[] AssemblyName, string protocol, string server, string port, bool checkedDBLogin, bool checkedLanguage, bool checkedPriv, bool checkedCustomView, bool limitURI, char delimiter)
		{
			string configurationData = string.Empty;
			int iCount = AssemblyName.Length;
			// These values are stored in static fields, so the later
			// GetRemotingConfigurationServer call uses them too.
			DBLogin = checkedDBLogin;
			Language = checkedLanguage;
			Priv = checkedPriv;
			CustomView = checkedCustomView;
			configurationData += GetClientConfigHead();
			for(int i = 0; i < iCount; i++)
			{
				if(File.Exists(AssemblyName[i]))
				{
					string assemblyName = AssemblyName[i].Replace(".dll", "");
					assemblyName = assemblyName.Replace(".DLL", "");
					string[] pathNameSplit = assemblyName.Split('\\');
					if(pathNameSplit.Length > 0)
						assemblyName = pathNameSplit[pathNameSplit.Length - 1];
					
					//Check if the client uses DBLogin then if so add a specific configuration row
					if(DBLogin || Language || Priv || CustomView)
					{
						// The comparison ignores case, so primer.server.dll also matches.
						if(string.Compare(assemblyName, "Primer.Server", true) == 0)
						{
							// Primer.Server is replaced by the GetFrameworkConfig output, which is
							// only a comment row for Framework plus a blank line. The continue
							// also skips its types and the separator below.
							configurationData += GetFrameworkConfig(server, protocol, port, DBLogin, Language, Priv, CustomView);
							continue;
						}
					}
					configurationData += GetXMLCommentRowForFileName(assemblyName);
					Type[] types = GetTypesFromAssebly(AssemblyName[i]);
					foreach(Type type in types)
					{
						//If the object is to be serializable that is inherit from DataAccessorWithOutputParams add it
						if(type!=null)
							if(type.BaseType!=null)
								if(type.BaseType.Name=="DataAccessor" || type.BaseType.Name == "MarshalByRefObject" || type.BaseType.Name == "MarshalByRefObject" || (type.BaseType.Name == "DataAccessorWithOutputParams" && type.IsPublic))
								{
									configurationData += "\t\t\t\t" + String.Format("<wellknown type=\"{0},{1}\" url=\"{2}://{3}:{4}/{5}\"/>", type.Namespace + "." + type.Name, assemblyName, protocol, server, port, LimitURI(type.Name, limitURI, delimiter)) + Environment.NewLine;
								}
					}
					if(i < (iCount - 1))
						configurationData += Environment.NewLine;
				}
			}
			configurationData += GetClientConfigTail();
			return configurationData;
		}
		/// <summary>
		/// Get XML comment with assembly name
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		private static string GetXMLCommentRowForFileName(string fileName)
		{
			return string.Format("\t\t\t\t<!-- {0} -->\r\n", fileName);
		}
		
		#region private static string GetFrameworkConfig(string server, string protocol, string port, bool dBLogin, bool lang, bool priv, bool custom)
		/// <summary>
		/// Framework.dll needs to be configured with authentication and other Framework-specific services that are not part of the standard PService vocabulary.
		/// </summary>
		/// <param name="server"></param>
		/// <param name="protocol"></param>
		/// <param name="port"></param>
		/// <param name="dBLogin"></param>
		/// <param name="lang"></param>
		/// <param name="priv"></param>
		/// <param name="custom"></param>
		/// <returns></returns>
		private static string GetFrameworkConfig(string server, string protocol, string port, bool dBLogin, bool lang, bool priv, bool custom)
		{
			return GetXMLCommentRowForFileName("Framework") + Environment.NewLine;
		}
		#endregion private static string GetFrameworkConfig(string server, string protocol, string port, bool dBLogin, bool lang, bool priv, bool custom)

		/// <summary>
		/// Get specific client configuration data
		/// </summary>
		/// <param name="typeName"></param>
		/// <param name="serviceName"></param>
		/// <param name="server"></param>
		/// <param name="protocol"></param>
		/// <param name="port"></param>
		/// <returns></returns>
		private static string GetClientConfigurationRow(string typeName, string serviceName, string server, string protocol, string port)
		{
			return string.Format("\t\t\t\t<wellknown type=\"{0},Framework\" url=\"{1}://{2}:{3}/{4}\" />{5}", typeName, protocol, server, port, serviceName, Environment.NewLine);  
		}
		
		/// <summary>
		/// Gets head elements of Client config file
		/// </summary>
		/// <returns></returns>
		private static string GetClientConfigHead()
		{
			return "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + Environment.NewLine +
				"<configuration>" + Environment.NewLine +
				"\t<system.runtime.remoting>" + Environment.NewLine +
				"\t\t<application>" + Environment.NewLine +
				"\t\t\t<client>" + Environment.NewLine;
		}
		/// <summary>
		/// Gets tail elements of Client config file
		/// </summary>
		/// <returns></returns>
		private static string GetClientConfigTail()
		{
			return "\t\t\t</client>" + Environment.NewLine +
				"\t\t</application>" + Environment.NewLine +
				"\t</system.runtime.remoting>" + Environment.NewLine +
				"</configuration>" + Environment.NewLine;
		}
		/// <summary>
		/// Shorten uri to half its length
		/// </summary>
		/// <param name="URI"></param>
		/// <param name="limitURI"></param>
		/// <param name="delimiter"></param>
		/// <returns></returns>
		private static string LimitURI(string URI, bool limitURI, char delimiter)
		{
			// Shortening happens only when limitURI is set and the delimiter occurs more than
			// once. The cut is at the second delimiter, and only if it lies before the middle.
			// "Ab_Cd_Efghijkl" (14 chars, second '_' at 5 < 7) becomes "Ab_Cd"; "Ab_Cd_Ef" (8
			// chars, 5 >= 4) is kept whole.
			if(limitURI && Strings.CountOccurrences(URI, delimiter.ToString(), true) > 1)
			{
				int pos = URI.IndexOf(delimiter);
				pos = URI.IndexOf(delimiter, pos + 1);
				if(pos < (URI.Length / 2))
					return URI.Substring(0, pos);
				else 
					return URI;
			}
			else
				return URI;
		}

		/// <summary>
		/// Tests wether an assembly is a Subsystem or not, i.e. wether it inherits from SubSystemBase.
		/// </summary>
		/// <param name="assemblyName"></param>
		/// <param name="returnFalseOnErrors"></param>
		/// <returns></returns>
		public static bool IsSubSystemAssembly(string assemblyName, bool returnFalseOnErrors)
		{
			try
			{
				return ContainsBaseTypeName(assemblyName, "SubSystemBase");
			}
			catch
			{
				// Any exception, including a file that cannot be loaded, yields the opposite of
				// returnFalseOnErrors.
				if(returnFalseOnErrors)
					return false;
				else
					return true;
			}
		}

		/// <summary>
		/// Tests if an object is serializable
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static bool IsSerializable(object obj)
		{
			// The whole object graph is serialized into memory only to see whether it throws. Any
			// exception, not just SerializationException, counts as not serializable.
			MemoryStream streamToTestObjectOn		= new MemoryStream();
			System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binary = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			try
			{
				binary.Serialize(streamToTestObjectOn, obj);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Tests wether an assembly is a log assembly, i.e. wether it inherits from BaseLogger or not.
		/// </summary>
		/// <param name="assemblyName"></param>
		/// <param name="returnFalseOnErrors"></param>
		/// <returns></returns>
		public static bool IsLogAssembly(string assemblyName, bool returnFalseOnErrors)
		{
			try
			{
				return ContainsBaseTypeName(assemblyName, "BaseLogger");
			}
			catch
			{
				// This follows the same error rule as IsSubSystemAssembly.
				if(returnFalseOnErrors)
					return false;
				else
					return true;
			}
		}

		public static Type GetTypeFromAssembly(string assemblyName, Type type)
		{
			// type is expected to be an interface. The first class implementing it by full name is
			// returned, in GetTypes order, and no match throws PException.
			foreach(Type t in AssemblyInfoMethods.GetTypesFromAssebly(assemblyName))
			{
				if(t.GetInterface(type.FullName) != null)
				{
					return t;
				}
			}
			throw new PException("Could not load the type '" + type.Name + "' from assembly '" + assemblyName + "'");
		}

		#region Generic methods
		public static List<T> GetPlugins<T>(string folderName)
		{
			List<T> objectList = new List<T>();

			// Only the top folder is searched. Every non-abstract type assignable to T is
			// instantiated, so each needs a public parameterless constructor or
			// Activator.CreateInstance throws. A type-load failure in any file propagates, and no
			// list is returned.
			string[] assemblies = Directory.GetFiles(folderName, "*.dll");
			foreach(string assembly in assemblies)
			{
				Type type = typeof(T);
				foreach(Type gType in System.Reflection.Assembly.LoadFile(assembly).GetTypes().Where(p => type.IsAssignableFrom(p) && ! p.IsAbstract))
				{
					objectList.Add((T)Activator.CreateInstance(gType));
				}
			}
			return objectList;
		}

		/// <summary>
		/// This applies the same filter as the folder overload to an assembly that is already
		/// loaded.
		/// </summary>
		public static List<T> GetPlugins<T>(Assembly assembly)
		{
			List<T> objectList = new List<T>();

			Type type = typeof(T);

			foreach(Type gType in assembly.GetTypes().Where(p => type.IsAssignableFrom(p)))
			{
				if( ! gType.IsAbstract)
				{
					objectList.Add((T)Activator.CreateInstance(gType));
				}
			}
			return objectList;
		}
		#endregion Generic methods

		#region Icon stuff

		/// <summary>
		/// Gets icon from resources
		/// </summary>
		/// <param name="IconName"></param>
		/// <param name="assembly"></param>
		/// <returns></returns>
		public static System.Drawing.Icon GetEmbeddedIcon(string IconName, Assembly assembly)
		{
			System.IO.Stream str = null;
			try
			{
				// IconName must be the full manifest resource name. A missing resource returns
				// null, which fails at Flush and is reported through the wrapping exception.
				str = assembly.GetManifestResourceStream(IconName);
				str.Flush();
				return new System.Drawing.Icon(str);
			}
			catch(Exception exp)
			{
				throw new Exception("Failed to get Icon with name = '" + IconName + "' from Assembly '" + assembly.GetName(), exp);
			}
			finally
			{
				// Close runs on both success and failure, after the Icon constructor has returned.
				if(str != null) str.Close();
			}
		}


		#endregion Icon stuff

		#region Assembly stuff

		public static string[] GetEmbeddedResourceNamesFromAssembly(Assembly assembly)
		{
			return assembly.GetManifestResourceNames();
		}


		/// <summary>
		/// This is the assembly this class is compiled into, not the caller's.
		/// </summary>
		public static Assembly FrameworkAssembly
		{
			get { return Assembly.GetExecutingAssembly(); }
		}

		#endregion Assembly stuff

		#region And some Framework stuff....

		public static string NETFrameworkVersionInfo()
		{
			string dotNet10Version	= AssemblyInfoMethods.GetServicePackVersionInfoForNETFramework(DotNetFrameworkVersionEnum.Version10);
			string dotNet11Version	= AssemblyInfoMethods.GetServicePackVersionInfoForNETFramework(DotNetFrameworkVersionEnum.Version11);
			string dotNet20Version	= AssemblyInfoMethods.GetServicePackVersionInfoForNETFramework(DotNetFrameworkVersionEnum.Version20);
			string dotNet30Version	= AssemblyInfoMethods.GetServicePackVersionInfoForNETFramework(DotNetFrameworkVersionEnum.Version30);
			string dotNet35Version	= AssemblyInfoMethods.GetServicePackVersionInfoForNETFramework(DotNetFrameworkVersionEnum.Version35);
			string dotNet40Version	= AssemblyInfoMethods.GetServicePackVersionInfoForNETFramework(DotNetFrameworkVersionEnum.Version40);
			string dotNet45Version	= AssemblyInfoMethods.GetServicePackVersionInfoForNETFramework(DotNetFrameworkVersionEnum.Version45);

			// A line is added only for a version that returned a non-empty value other than
			// UNKNOWN. If none did, the fallback message is returned rather than an empty string.
			string version = String.Empty;
			if(dotNet10Version != UNKNOWN && dotNet10Version.Length > 0)
				version += ".NET Framework 1.0, Servicepack " + dotNet10Version + Environment.NewLine;
			if(dotNet11Version != UNKNOWN && dotNet11Version.Length > 0)
				version += ".NET Framework 1.1, Servicepack " + dotNet11Version + Environment.NewLine;
			if(dotNet20Version != UNKNOWN && dotNet20Version.Length > 0)
				version += ".NET Framework 2.0, Servicepack " + dotNet20Version + Environment.NewLine;
			if(dotNet30Version != UNKNOWN && dotNet30Version.Length > 0)
				version += ".NET Framework 3.0, Servicepack " + dotNet30Version + Environment.NewLine;
			if(dotNet35Version != UNKNOWN && dotNet35Version.Length > 0)
				version += ".NET Framework 3.5, Servicepack " + dotNet35Version + Environment.NewLine;
			if(dotNet40Version != UNKNOWN && dotNet40Version.Length > 0)
				version += ".NET Framework 4.0, Servicepack " + dotNet40Version + Environment.NewLine;
			if(dotNet45Version != UNKNOWN && dotNet45Version.Length > 0)
				version += ".NET Framework 4.5, Servicepack " + dotNet45Version + Environment.NewLine;
			if(version.Length == 0)
				return "The .NET Framework version could not be determined through the registry, this might be due to access errors" + Environment.NewLine;
			else
				return version;
		}

		public static string GetServicePackVersionInfoForNETFramework(DotNetFrameworkVersionEnum dotNetFrameworkVersion)
		{
			try
			{
				if(dotNetFrameworkVersion == DotNetFrameworkVersionEnum.Version10)
				{
					// For 1.0 the service pack is the last comma-separated part of the Version
					// value, so "1,0,3705,3" gives "3".
					object value = Primer.Common.Registry.GetValue(Microsoft.Win32.RegistryHive.LocalMachine, @"Software\Microsoft\Active Setup\Installed Components\{78705f0d-e8db-4b2d-8193-982bdda15ecd}", "Version");
					string ieInfo = value == null ? string.Empty : Convert.ToString(value);
					if(ieInfo.Length == 0)
						return string.Empty;
					string[] ieInfoSplit = ieInfo.Split(',');
					return ieInfoSplit[ieInfoSplit.Length - 1];
				}
				else if(dotNetFrameworkVersion == DotNetFrameworkVersionEnum.Version11)
				{
					object value = Primer.Common.Registry.GetValue(Microsoft.Win32.RegistryHive.LocalMachine, @"Software\Microsoft\NET Framework Setup\NDP\v1.1.4322", "SP");
					return value == null ? string.Empty : Convert.ToString(value);
				}
				else if(dotNetFrameworkVersion == DotNetFrameworkVersionEnum.Version20)
				{
					//For 2.0 it is possible to unistall service packs thus the value might not be there even though
					//the Framework itself is still installed
					object value = Primer.Common.Registry.GetValue(Microsoft.Win32.RegistryHive.LocalMachine, @"Software\Microsoft\NET Framework Setup\NDP\v2.0.50727", "SP");
					return value == null ? string.Empty : Convert.ToString(value);
				}
				else if(dotNetFrameworkVersion == DotNetFrameworkVersionEnum.Version30)
				{
					object value = Primer.Common.Registry.GetValue(Microsoft.Win32.RegistryHive.LocalMachine, @"Software\Microsoft\NET Framework Setup\NDP\v3.0", "SP");
					return value == null ? string.Empty : Convert.ToString(value);
				}
				else if(dotNetFrameworkVersion == DotNetFrameworkVersionEnum.Version35)
				{
					object value = Primer.Common.Registry.GetValue(Microsoft.Win32.RegistryHive.LocalMachine, @"Software\Microsoft\NET Framework Setup\NDP\v3.5", "SP");
					return value == null ? string.Empty : Convert.ToString(value);
				}
				else if(dotNetFrameworkVersion == DotNetFrameworkVersionEnum.Version40)
				{
					//For 4.0 check for the 'Servicing' value.
					object value = Primer.Common.Registry.GetValue(Microsoft.Win32.RegistryHive.LocalMachine, @"Software\Microsoft\NET Framework Setup\NDP\v4\Client\1033", "Servicing");
					return value == null ? string.Empty : Convert.ToString(value);
				}
				else if(dotNetFrameworkVersion == DotNetFrameworkVersionEnum.Version45)
				{
					//For 4.5 check for the 'Servicing' value.
					object value = Primer.Common.Registry.GetValue(Microsoft.Win32.RegistryHive.LocalMachine, @"Software\Microsoft\NET Framework Setup\NDP\v4.5\Client\1033", "Servicing");
					return value == null ? string.Empty : Convert.ToString(value);
				}
				// This is reached only for enum values without a branch.
				return UNKNOWN;
			}
			catch
			{
				return UNKNOWN;
			}
		}

		public static string GetVersionInfo(object value)
		{
			if(value == null)
				return string.Empty;
			// This is the assembly version of the object's runtime type, not its declared type.
			return value.GetType().Assembly.GetName().Version.ToString();
		}
		
		public static string GetAssemlyFileVersionInfo(object value)
		{
			if(value == null)
				return string.Empty;
			// FileVersion is read from the file at Location and can differ from the assembly
			// version above.
			return System.Diagnostics.FileVersionInfo.GetVersionInfo(value.GetType().Assembly.Location).FileVersion;
		}

		#endregion And some Framework stuff....

		#region Framework_Debug

		/// <summary>
		/// Gets an ClassInfoCollection of objects. This data is based on the inherited hierarchy Assembly info of the incoming object.
		/// </summary>
		/// <param name="anyObject">See Description.</param>
		/// <returns></returns>
		private static ClassInfoCollection GetAssemblyHierarchyCollection(object anyObject)
		{
			// Null gives an empty collection. Otherwise there is one entry per type, from the
			// runtime type up to and including System.Object, most derived first.
			ClassInfoCollection classInfos = new ClassInfoCollection();

			if (anyObject != null)
			{
				ClassInfo classInfo; 
				Type currentAssemblyType = anyObject.GetType();
				// Keep looping while there are objects being inherited
				do
				{
					classInfo					= new ClassInfo();
					classInfo.AssemblyLocation	= currentAssemblyType.Assembly.Location;
					classInfo.AssemblyVersion	= currentAssemblyType.Assembly.GetName().Version.ToString();
					classInfo.AssemblyHost		= Environment.MachineName;
					classInfo.AssemblyName		= currentAssemblyType.AssemblyQualifiedName;
					classInfos.Add(classInfo);
					classInfo					= null;
					currentAssemblyType			= currentAssemblyType.BaseType;
				}
				while ( currentAssemblyType != null );
			}
			return classInfos;
		}

		/// <summary>
		/// Okay we can test each and every object we create this way.
		/// </summary>
		/// <param name="anyObject"></param>
		/// <returns></returns>
		public static bool IsRemoteObject(object anyObject)
		{
			// Returns true when the object lives outside the current AppDomain and is reached
			// through a proxy.
			return System.Runtime.Remoting.RemotingServices.IsObjectOutOfAppDomain(anyObject);
		}

		public static string GetInfoAboutObject(object myObject)
		{
			string returnValue = string.Empty;
			// Entries appear with the most derived type first.
			foreach(ClassInfo classInfo in AssemblyInfoMethods.GetAssemblyHierarchyCollection(myObject))
			{
				returnValue +=	"AssemblyName = " + classInfo.AssemblyName + Environment.NewLine +
					"\tVersion = " + classInfo.AssemblyVersion + Environment.NewLine +
					"\tHostName = " + classInfo.AssemblyHost + "\r\n" +
					"\tLocation = " + classInfo.AssemblyLocation + Environment.NewLine + Environment.NewLine;
			}
			return returnValue;
		}

		#endregion Framework_Debug
	}

	#region ClassInfoCollection based methods

	public class ClassInfo
	{
		/// <summary>
		/// Defines the location were Assembly file (*.dll) is stored on the filesystem
		/// </summary>
		public string					AssemblyLocation;
		/// <summary>
		/// Defines the version of an Assembly file (*.dll)
		/// </summary>
		public string					AssemblyVersion;
		public string					AssemblyHost;
		public string					AssemblyName;
	}


	public class ClassInfoCollection : System.Collections.CollectionBase 
	{
		/// <summary>
		/// Base constructor.
		/// </summary>
		public ClassInfoCollection()
		{
		}


		/// <summary>
		/// Adds assembly info object to the collection and returns the index
		/// </summary>
		/// <param name="classInfo"></param>
		/// <returns></returns>
		public virtual int Add(ClassInfo classInfo)
		{
			// Returns the index at which the item was stored.
			return (List.Add(classInfo)); 
		}

		public virtual ClassInfo this[int index]
		{
			get
			{
				// Valid indexes are 0 to Count - 1. With 3 items, index 3 throws PException with
				// MAX_COL_VALUE 2.
				if( index < 0 || index > List.Count - 1 )
					throw new Primer.Exceptions.PException(Convert.ToInt32(Primer.Exceptions.ErrorEnum.IndexOutOfBounds),
						"ERROR_INDEX_OUT_OF_BOUNDS" + Environment.NewLine +
						"MIN_COL_VALUE" + Convert.ToString(0) + Environment.NewLine +
						"MAX_COL_VALUE" + Convert.ToString(List.Count - 1) + Environment.NewLine +
						"REQUESTED_INDEX" + Convert.ToString(index)
						);
				return (ClassInfo)List[index]; 
			}
		}
	}

	#endregion ClassInfoCollection based methods
}
