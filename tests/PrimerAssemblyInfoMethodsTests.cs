/*
 * Tests AssemblyInfoMethods with types declared here in the test assembly: plugin types for both
 * discovery paths, a MarshalByRefObject with an underscore-delimited name for the remoting
 * configuration, and a type without [Serializable]. Plugin discovery is checked on a loaded
 * assembly and on a temporary folder holding a copy of this assembly next to a non-assembly file.
 * The remoting configuration methods take assembly file names relative to the current directory,
 * so a helper switches to the test assembly's folder and restores it afterwards. The returned XML
 * is parsed and its service, client and channel elements are read.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using Primer.Common;
using Xunit;

namespace Tests
{
    /// <summary>A plugin contract of these tests, with one abstract and one concrete plugin.</summary>
    public interface IPrimerTestPlugin { }
    /// <summary>
    /// Abstract, so discovery must skip it even though it implements the interface.
    /// </summary>
    public abstract class PrimerTestPluginBase : IPrimerTestPlugin { }
    /// <summary>
    /// The only concrete IPrimerTestPlugin, so discovery is expected to find exactly one.
    /// </summary>
    public class PrimerTestPlugin : PrimerTestPluginBase { }

    /// <summary>The only ICloneables of this assembly: an abstract one and the plugin found in a folder.</summary>
    public abstract class PrimerTestCloneablePluginBase : ICloneable
    {
        public abstract object Clone();
    }
    /// <summary>
    /// The only concrete ICloneable in this assembly, which is why the folder search yields a
    /// single instance.
    /// </summary>
    public class PrimerTestCloneablePlugin : PrimerTestCloneablePluginBase
    {
        public override object Clone() { return new PrimerTestCloneablePlugin(); }
    }

    /// <summary>A remoting service of this assembly, with a long, delimited name.</summary>
    public class Primer_Test_Remoting_Service_Long : MarshalByRefObject { }

    public class PrimerAssemblyInfoMethodsTests
    {
        [Fact]
        public void PluginsAreFoundInAnAssemblyLeavingOutAbstractOnes()
        {
            // GetPlugins gives instances, not types, as Assert.IsType on the single element shows.
            var plugins = AssemblyInfoMethods.GetPlugins<IPrimerTestPlugin>(typeof(PrimerTestPlugin).Assembly);
            Assert.IsType<PrimerTestPlugin>(Assert.Single(plugins));
        }

        [Fact]
        public void PluginsAreFoundInTheAssembliesOfAFolderLeavingOutAbstractOnes()
        {
            // A unique folder name keeps parallel or repeated runs apart.
            string folder = Path.Combine(Path.GetTempPath(), "primer-plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.Copy(typeof(PrimerTestPlugin).Assembly.Location, Path.Combine(folder, "Tests.dll"));
                // A file that is not an assembly is expected to be skipped rather than fail the
                // search.
                File.WriteAllText(Path.Combine(folder, "readme.txt"), "not an assembly");

                var plugins = AssemblyInfoMethods.GetPlugins<ICloneable>(folder);

                // The type name is compared rather than the Type, which would only match if the
                // copy in the folder resolved to the already loaded assembly.
                Assert.Equal("PrimerTestCloneablePlugin", Assert.Single(plugins).GetType().Name);
            }
            finally
            {
                // Deletes the folder and its contents even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Runs with this assembly's file name, relative to its folder, as the config methods take it.</summary>
        private static string InTestsFolder(Func<string[], string> make)
        {
            // The current directory is process-wide, so it is saved and put back in finally.
            string saved = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetDirectoryName(typeof(PrimerTestPlugin).Assembly.Location);
            try
            {
                // missing.dll does not exist; the XML is still expected, so a missing file must
                // not stop the method.
                return make(new[] { "Tests.dll", "missing.dll" });
            }
            finally
            {
                Environment.CurrentDirectory = saved;
            }
        }

        [Fact]
        public void ServerConfigListsTheRemotingServicesWithShortenedUris()
        {
            // With '_' as the delimiter, the expected objectUri keeps the class name only up to
            // its second underscore, giving Primer_Test.
            string xml = InTestsFolder(names => AssemblyInfoMethods.GetRemotingConfigurationServer(names, "tcp", "srv", "8085", true, '_'));

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement service = (XmlElement)doc.SelectSingleNode("/configuration/system.runtime.remoting/application/service/wellknown");
            // The server type attribute has a space after the comma, unlike the client's at the
            // type check below.
            Assert.Equal("Tests.Primer_Test_Remoting_Service_Long, Tests", service.GetAttribute("type"));
            Assert.Equal("Primer_Test", service.GetAttribute("objectUri"));
            XmlElement channel = (XmlElement)doc.SelectSingleNode("//channels/channel");
            Assert.Equal("tcp", channel.GetAttribute("ref"));
            Assert.Equal("8085", channel.GetAttribute("port"));
            // The server formatter is expected to carry typeFilterLevel Low.
            Assert.Equal("Low", ((XmlElement)channel.SelectSingleNode("serverProviders/formatter")).GetAttribute("typeFilterLevel"));
        }

        [Fact]
        public void ClientConfigPointsAtTheServer()
        {
            string xml = InTestsFolder(names => AssemblyInfoMethods.GetRemotingConfigurationClient(names, "tcp", "srv", "8085", false, false, false, false, true, '_'));

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement client = (XmlElement)doc.SelectSingleNode("/configuration/system.runtime.remoting/application/client/wellknown");
            Assert.Equal("Tests.Primer_Test_Remoting_Service_Long,Tests", client.GetAttribute("type"));
            Assert.Equal("tcp://srv:8085/Primer_Test", client.GetAttribute("url"));
        }

        [Fact]
        public void EmbeddedIconIsReadAndAMissingOneThrows()
        {
            Assembly primer = typeof(AssemblyInfoMethods).Assembly;
            // The icon is an embedded resource of the Primer assembly, named by namespace and
            // folder path.
            Icon icon = AssemblyInfoMethods.GetEmbeddedIcon("Primer.Drawing.Icons.x16.anchor.ico", primer);
            Assert.Equal(16, icon.Width);
            // A missing resource gives a plain Exception, which is what Assert.Throws<Exception>
            // requires.
            Assert.Throws<Exception>(() => AssemblyInfoMethods.GetEmbeddedIcon("Primer.Drawing.Icons.x16.none.ico", primer));
        }

        [Fact]
        public void SerializableIsTrueOnlyForASerializableObject()
        {
            Assert.True(AssemblyInfoMethods.IsSerializable("text"));
            // PrimerTestPlugin has no [Serializable], so it is expected to be reported false.
            Assert.False(AssemblyInfoMethods.IsSerializable(new PrimerTestPlugin()));
        }

        [Fact]
        public void VersionInfoIsOfTheObjectsAssembly()
        {
            // The version is read from the assembly that defines the object's type, here the one
            // that defines string; null gives an empty string instead of throwing.
            Assert.Equal(typeof(string).Assembly.GetName().Version.ToString(), AssemblyInfoMethods.GetVersionInfo("any"));
            Assert.Equal(string.Empty, AssemblyInfoMethods.GetVersionInfo(null));
        }
    }
}
