/*
 * Writes a temporary system configuration with systems 1 and 2, each holding entries Primer and
 * Primer1 whose connection strings carry the system id. ConnectionHelper reads the entries of one
 * system and the list of system ids from that file. xUnit runs the constructor before each test
 * and Dispose after it, so every test gets a fresh file.
 */
using System;
using System.IO;
using System.Linq;
using Primer.Common;
using Primer.Common.DataSource;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Database entries and system aliases read from a system configuration file of the shape
    /// ConnectionHelper documents.
    /// </summary>
    public class PrimerConnectionHelperTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file right away; the constructor then overwrites it
        /// with the configuration.
        /// </summary>
        private readonly string file = Path.GetTempFileName();

        public PrimerConnectionHelperTests()
        {
            // Builds one System element; the id in each connection string shows which system an
            // entry was read from.
            Func<int, string> system = id => "<System><SystemID>" + id + "</SystemID><DataBaseEntries>" +
                "<DataBaseEntry><DatabaseID>Primer</DatabaseID><ConnectionString>user id=primer" + id + ";</ConnectionString><Info>Primer Test</Info></DataBaseEntry>" +
                "<DataBaseEntry><DatabaseID>Primer1</DatabaseID><ConnectionString>user id=other" + id + ";</ConnectionString><Info>Primer Test 1</Info></DataBaseEntry>" +
                "</DataBaseEntries><ModuleName>TestModule</ModuleName></System>";
            File.WriteAllText(file, "<PrimerSystemConfiguration><Systems>" + system(1) + system(2) + "</Systems></PrimerSystemConfiguration>");
        }

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void EntriesOfTheSystemAreRead()
        {
            DataBaseEntryCollection entries = ConnectionHelper.DataBaseEntryCollection(2, file);

            Assert.Equal(new[] { "Primer", "Primer1" }, entries.Cast<DataBaseEntry>().Select(e => e.DatabaseID));
            // user id=primer2 shows the entry came from system 2, not from system 1, which has the
            // same DatabaseID.
            Assert.Equal("user id=primer2;", ((DataBaseEntry)entries.List["Primer"]).ConnectionString);
            Assert.Equal("Primer Test 1", ((DataBaseEntry)entries.List["Primer1"]).Info);
            // A system id that is not in the file gives an empty collection rather than null or an
            // exception.
            Assert.Empty(ConnectionHelper.DataBaseEntryCollection(3, file));
        }

        [Fact]
        public void SystemAliasesAreRead()
        {
            // The ids come back in file order.
            Assert.Equal(new[] { 1, 2 }, ConnectionHelper.SystemAliases(file));
        }
    }
}
