using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Text;
using IS.BizTalk.Adapters.LDAP;
using Primer.Common.ActiveDirectory;
using Xunit;
using Response = IS.BizTalk.Adapters.LDAP.Response;

namespace Tests
{
    /// <summary>
    /// The directory operations run against the directory stand-in (stubs/ldap, started by
    /// tests/run on LDAP_STUB_PORT) the way LDAP.Execute runs them behind the licence check: the
    /// request is parsed by GetBatches, the entity executed with an ActiveDirectoryHelper on the
    /// connection settings, and the response serialized by ObjectToXmlStream. Tests that change
    /// the directory work on their own entries under ou=Scratch.
    /// </summary>
    public class DirectoryOperationsTests : IClassFixture<DirectoryOperationsTests.Directory>
    {
        /// <summary>
        /// Stops the directory stand-in when the tests are done (tests/run stops it again): the
        /// server then closes Mono's LDAP connections and their reader threads end by themselves,
        /// where Mono would abort them at exit, which can crash its runtime.
        /// </summary>
        public class Directory : IDisposable
        {
            public void Dispose()
            {
                // The stop script is found from the test assembly's folder, three levels up, then
                // stubs/ldap/slapd-run, and run directly with the argument "stop" rather than
                // through the shell.
                using (Process stop = Process.Start(new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(typeof(Directory).Assembly.Location), "../../../stubs/ldap/slapd-run"), "stop") { UseShellExecute = false }))
                {
                    // Waiting here means the server has stopped before the sleep below starts
                    // counting.
                    stop.WaitForExit();
                }
                // Time for the reader threads to see the connections closed and end.
                System.Threading.Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Every DN in the tests is relative to this base; helpers append it after a comma.
        /// </summary>
        private const string Base = "dc=northwind,dc=example";
        /// <summary>
        /// An unset LDAP_STUB_PORT falls back to 3890; a value that is not a number makes int.Parse
        /// throw when the class is first used, failing every test.
        /// </summary>
        private static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("LDAP_STUB_PORT") ?? "3890");

        /// <summary>
        /// The adapter with the stand-in's connection settings; Parse reaches its protected GetBatches.
        /// </summary>
        private class Adapter : LDAP
        {
            public Adapter()
            {
                ConnectionInfo = new ConnectionInfo { DSAServer = "127.0.0.1", DSAServerPort = Port, UserName = "cn=admin," + Base, Password = "secret", AuthenticationType = AuthenticationTypes.None };
            }

            public Batch Parse(string entity)
            {
                // Each request gets fresh GUIDs for Batches and Batch and wraps exactly one
                // entity, so GetBatches has one batch to return.
                string request = "<Request><Batches guid='" + Guid.NewGuid() + "'><Batch guid='" + Guid.NewGuid() + "'>" + entity + "</Batch></Batches></Request>";
                Guid guid;
                bool returnResponse;
                System.Xml.Linq.XElement passThru;
                // The request guid, returnResponse flag and pass-through element are not needed
                // here; Single throws if parsing yields no batch or more than one.
                return GetBatches(new MemoryStream(Encoding.UTF8.GetBytes(request)), out guid, out returnResponse, out passThru).Single();
            }
        }

        /// <summary>
        /// What one run gave: its one entity, the first operation's record and the serialized
        /// response.
        /// </summary>
        private class Run
        {
            public Response.Entity Entity;
            /// <summary>
            /// Throws if the entity recorded no operation, so a test reading it fails instead of
            /// passing silently.
            /// </summary>
            public Response.Operation Operation { get { return Entity.Operations[0]; } }
            public string Xml;
        }

        /// <summary>
        /// Runs a request holding one User, Group or OrganizationalUnit element as LDAP.Execute runs a batch.
        /// </summary>
        private static Run Execute(string entity)
        {
            Adapter adapter = new Adapter();
            Batch batch = adapter.Parse(entity);
            ActiveDirectoryHelper ad = new ActiveDirectoryHelper(adapter.ConnectionInfo);
            // Checks User, then Group, then OrganizationalUnit; a request with none of them fails
            // here with a NullReferenceException.
            With with = batch.User != null ? batch.User.With : batch.Group != null ? batch.Group.With : batch.OrganizationalUnit.With;
            // Method groups have no type of their own, so the cast on the Group branch gives the
            // inner conditional a delegate type that the User branch can then convert to.
            Action<Response.Entity, ActiveDirectoryHelper> execute = batch.User != null ? batch.User.Execute
                : batch.Group != null ? (Action<Response.Entity, ActiveDirectoryHelper>)batch.Group.Execute : batch.OrganizationalUnit.Execute;

            // The response is one LDAPResponse holding one batch holding the one entity, the tree
            // the operation fills in and ObjectToXmlStream serializes.
            Response.LDAPResponse response = new Response.LDAPResponse();
            Response.Batch rBatch = new Response.Batch();
            Run run = new Run { Entity = new Response.Entity() };
            response.Batches.AddBatch(rBatch);
            run.Entity.Name = batch.User != null ? "User" : batch.Group != null ? "Group" : "OrganizationalUnit";
            // The DN parts go onto the helper before Execute runs, since the operation works from
            // them.
            ad.dcPart = with.DC;
            ad.ouPart = with.OU;
            ad.cnPart = with.CN;
            rBatch.Entities.Add(run.Entity);
            run.Entity.With = with;
            try
            {
                // Runs the entity's operations, which record their results on run.Entity.
                execute(run.Entity, ad);
            }
            catch (Exception)
            {
                // A failed operation throws once it has recorded its status and message, which
                // the tests read.
            }
            // Serializes the whole response, so tests can look for values such as an e-mail
            // address in the XML text.
            run.Xml = new StreamReader(adapter.ObjectToXmlStream(response)).ReadToEnd();
            return run;
        }

        private static bool Exists(string dn)
        {
            // Asks the directory itself, through System.DirectoryServices, whether the entry is
            // there after an operation.
            return DirectoryEntry.Exists(string.Format("LDAP://127.0.0.1:{0}/{1},{2}", Port, dn, Base));
        }

        private static string Url(string dn)
        {
            return string.Format("ldap://127.0.0.1:{0}/{1},{2}", Port, dn, Base);
        }

        private static List<string> Values(Response.DirectoryEntry entry, string name)
        {
            // Matches names exactly and keeps every value in order, so tests use the lower-case
            // names the response carries, such as samaccountname.
            return entry.Properties.Where(p => p.name == name).Select(p => p.value).ToList();
        }

        private static void Succeeded(Run run)
        {
            // Only the status of the first operation is checked; counts and entries are asserted
            // by each test.
            Assert.Equal(Response.ReturnStatusEnum.Success, run.Operation.ReturnStatus);
        }

        #region Users

        [Fact]
        public void UserSelectFindsThePeopleInTheOU()
        {
            Run run = Execute("<User><With OU='ou=People' DC='" + Base + "' searchScope='OneLevel'/><Operations><Select/></Operations></User>");

            Succeeded(run);
            // A one-level search of ou=People is expected to find exactly three users.
            Assert.Equal(3, run.Operation.RecordsFoundCount);
            Assert.Equal(new[] { Url("cn=Ann Smith,ou=People"), Url("cn=Bob Jones,ou=People"), Url("cn=Carl Berg,ou=People") },
                run.Operation.SearchResult.DirectoryEntries.Entries.Select(e => e.Name));
            Assert.Contains("ann.smith@northwind.example", run.Xml);
        }

        [Fact]
        public void UserSelectByDateAddsTheDateTermToTheFilter()
        {
            // &gt;= is the XML escape for the >= relational operator inside the attribute.
            Run run = Execute("<User><With OU='ou=People' DC='" + Base + "' searchScope='Subtree'/><Operations><SelectByDate propertyName='whenCreated' relationalOperator='&gt;=' value='2022-01-01'/></Operations></User>");

            Succeeded(run);
            Assert.Equal(new[] { Url("cn=Bob Jones,ou=People"), Url("cn=Carl Berg,ou=People") },
                run.Operation.SearchResult.DirectoryEntries.Entries.Select(e => e.Name));
        }

        [Fact]
        public void UserGetGroupMembershipReturnsMemberOfWithTheAskedProperties()
        {
            // sizeLimit and expectedMatchCount of 1 expect the memberOf filter to match exactly
            // one user.
            Run run = Execute("<User><With DC='" + Base + "' searchScope='Subtree' searchFilter='(memberOf=cn=Sales,ou=Groups," + Base + ")' sizeLimit='1' expectedMatchCount='1' returnProperties='sAMAccountName'/><Operations><GetGroupMembership/></Operations></User>");

            Succeeded(run);
            Response.DirectoryEntry ann = run.Operation.SearchResult.DirectoryEntries.Entries.Single();
            // Only the asked property and memberof come back, once each, in that order, with
            // lower-case names.
            Assert.Equal(new[] { "samaccountname", "memberof" }, ann.Properties.Select(p => p.name).Distinct());
            Assert.Equal(new[] { "asmith" }, Values(ann, "samaccountname"));
            Assert.Equal(new[] { "cn=sales,ou=groups," + Base, "cn=admins,ou=groups," + Base }, Values(ann, "memberof"));
        }

        [Fact]
        public void UserDeleteRemovesTheUser()
        {
            // The test removes this Scratch entry, so it expects the entry to be present before it
            // runs.
            Run run = Execute("<User><With CN='cn=Dora Delete' OU='ou=Scratch' DC='" + Base + "'/><Operations><Delete/></Operations></User>");

            Succeeded(run);
            Assert.Equal(1, run.Operation.RecordsFoundCount);
            Assert.Equal(new[] { "ddelete" }, Values(run.Operation.OperationResult.DirectoryEntries.Entries.Single(), "samaccountname"));
            Assert.False(Exists("cn=Dora Delete,ou=Scratch"));
        }

        #endregion Users

        #region Groups

        [Fact]
        public void GroupSelectFindsTheGroups()
        {
            Run run = Execute("<Group><With OU='ou=Groups' DC='" + Base + "' searchScope='OneLevel' searchFilter='(objectClass=group)' returnProperties='cn,member'/><Operations><Select/></Operations></Group>");

            Succeeded(run);
            Assert.Equal(2, run.Operation.RecordsFoundCount);
            Response.DirectoryEntry sales = run.Operation.SearchResult.DirectoryEntries.Entries[0];
            Assert.Equal(Url("cn=Sales,ou=Groups"), sales.Name);
            Assert.Equal(new[] { "cn=Ann Smith,ou=People," + Base, "cn=Bob Jones,ou=People," + Base }, Values(sales, "member"));
        }

        [Fact]
        public void GroupSelectMembersListsEachMemberUnderItsGroup()
        {
            Run run = Execute("<Group><With CN='cn=Sales' OU='ou=Groups' DC='" + Base + "' returnProperties='sAMAccountName'/><Operations><SelectMembers/></Operations></Group>");

            Succeeded(run);
            Response.DirectoryEntry sales = run.Operation.SearchResult.DirectoryEntries.Entries.Single();
            // The member entries hang under the group's Records, each carrying only the asked
            // sAMAccountName.
            Assert.Equal(new[] { "asmith", "bjones" }, sales.Records.Entries.SelectMany(m => Values(m, "samaccountname")));
        }

        [Fact]
        public void GroupDeleteRemovesTheGroup()
        {
            Run run = Execute("<Group><With CN='cn=Old Group' OU='ou=Scratch' DC='" + Base + "'/><Operations><Delete/></Operations></Group>");

            Succeeded(run);
            Assert.Equal(1, run.Operation.RecordsFoundCount);
            Assert.False(Exists("cn=Old Group,ou=Scratch"));
        }

        #endregion Groups

        #region Organizational units

        [Fact]
        public void OrganizationalUnitSelectFindsTheOUs()
        {
            Run run = Execute("<OrganizationalUnit><With DC='" + Base + "' searchScope='OneLevel' returnProperties='ou'/><Operations><Select/></Operations></OrganizationalUnit>");

            Succeeded(run);
            Assert.Equal(new[] { Url("ou=Groups"), Url("ou=People"), Url("ou=Scratch") }, run.Operation.SearchResult.DirectoryEntries.Entries.Select(e => e.Name));
            Assert.Equal(new[] { "Groups", "People", "Scratch" }, run.Operation.SearchResult.DirectoryEntries.Entries.SelectMany(e => Values(e, "ou")));
        }

        [Fact]
        public void OrganizationalUnitDeleteRemovesTheOU()
        {
            Run run = Execute("<OrganizationalUnit><With OU='ou=Old Unit,ou=Scratch' DC='" + Base + "'/><Operations><Delete/></Operations></OrganizationalUnit>");

            Succeeded(run);
            Assert.Equal(1, run.Operation.RecordsFoundCount);
            Assert.False(Exists("ou=Old Unit,ou=Scratch"));
        }

        #endregion Organizational units

        #region Rename and move (users, groups, OUs)

        [Theory]
        [InlineData("User", "CN='cn=Rita Rename' OU='ou=Scratch'", "cn=Rita Rename", "Rita Renamed", "CN=Rita Renamed")]
        [InlineData("Group", "CN='cn=Rename Group' OU='ou=Scratch'", "cn=Rename Group", "Renamed Group", "CN=Renamed Group")]
        [InlineData("OrganizationalUnit", "OU='ou=Rename Unit,ou=Scratch'", "ou=Rename Unit", "Renamed Unit", "OU=Renamed Unit")]
        public void RenameGivesTheNewName(string entity, string with, string rdn, string name, string newRdn)
        {
            Run run = Execute("<" + entity + "><With " + with + " DC='" + Base + "'/><Operations><Rename name='" + name + "'/></Operations></" + entity + ">");

            Succeeded(run);
            // The new RDN comes back with an upper-case attribute, CN= or OU=, whatever case the
            // request used.
            Assert.Equal(newRdn, run.Operation.OperationResult.DirectoryEntries.Entries.Single().Name);
            Assert.False(Exists(rdn + ",ou=Scratch"));
            Assert.True(Exists(newRdn + ",ou=Scratch"));
        }

        [Theory]
        [InlineData("User", "(cn=Max Move*)", "cn=Max Move")]
        [InlineData("Group", "(cn=Move Group*)", "cn=Move Group")]
        [InlineData("OrganizationalUnit", "(ou=Move Unit*)", "ou=Move Unit")]
        public void MoveToPutsTheEntryInTheOtherOU(string entity, string searchFilter, string rdn)
        {
            // The trailing * in the filter matches both the entry and its " 2" sibling, so the
            // test expects both to move to ou=Archive under ou=Scratch.
            Run run = Execute("<" + entity + "><With OU='ou=Scratch' DC='" + Base + "' searchScope='OneLevel' searchFilter='" + searchFilter + "'/><Operations><MoveTo OU='ou=Archive,ou=Scratch' DC='" + Base + "'/></Operations></" + entity + ">");

            Succeeded(run);
            string[] moved = { rdn, rdn + " 2" };
            Assert.Equal(moved, run.Operation.OperationResult.DirectoryEntries.Entries.Select(e => e.Name));
            foreach (string each in moved)
            {
                Assert.False(Exists(each + ",ou=Scratch"));
                Assert.True(Exists(each + ",ou=Archive,ou=Scratch"));
            }
        }

        #endregion Rename and move (users, groups, OUs)

        #region Requests that fail

        [Fact]
        public void WrongExpectedMatchCountFailsTheOperation()
        {
            Run run = Execute("<User><With OU='ou=People' DC='" + Base + "' searchScope='OneLevel' expectedMatchCount='2'/><Operations><Select/></Operations></User>");

            Assert.Equal(Response.ReturnStatusEnum.Failed, run.Operation.ReturnStatus);
            // The message quotes the expected count 2 against the 3 users the one-level search of
            // ou=People finds.
            Assert.Equal("Batch Operation aborted. The batch parameter 'expectedMatchCount' = '2' and the number of records returned from query was = '3'.", run.Operation.ExceptionMessage);
        }

        [Theory]
        [InlineData("Group", "<Update/>")]
        [InlineData("Group", "<MoveTo OU='ou=Archive,ou=Scratch' DC='" + Base + "'/>")]
        [InlineData("Group", "<Create name='New Group'/>")]
        [InlineData("User", "<Update/>")]
        [InlineData("User", "<MoveTo OU='ou=Archive,ou=Scratch' DC='" + Base + "'/>")]
        [InlineData("User", "<Rename name='Nobody Else'/>")]
        [InlineData("User", "<Delete/>")]
        [InlineData("User", "<GetGroupMembership/>")]
        [InlineData("User", "<SelectActive/>")]
        public void NoMatchWithExpectedMatchCountFailsTheOperation(string entity, string operation)
        {
            // expectedMatchCount='*' with a filter that matches nothing is expected to fail each
            // listed operation with a message naming expectedMatchCount.
            Run run = Execute("<" + entity + "><With OU='ou=Scratch' DC='" + Base + "' searchScope='OneLevel' searchFilter='(cn=Nobody)' expectedMatchCount='*'/><Operations>" + operation + "</Operations></" + entity + ">");

            Assert.Equal(Response.ReturnStatusEnum.Failed, run.Operation.ReturnStatus);
            Assert.Contains("expectedMatchCount", run.Operation.ExceptionMessage);
        }

        [Theory]
        [InlineData("User", "User Batch operation not performed. Invalid operation provided. Operation 'Promote' is not recognized and cannot be executed.")]
        [InlineData("Group", "Batch Operation failed. Invalid operation for Batch provided. Operation 'Promote' is not recognized and cannot be executed.")]
        [InlineData("OrganizationalUnit", "OrganizationalUnit Batch operation failed. Invalid operation provided. Operation 'Promote' is not recognized and cannot be executed.")]
        public void UnknownOperationFailsTheOperation(string entity, string message)
        {
            Run run = Execute("<" + entity + "><With OU='ou=People' DC='" + Base + "'/><Operations><Promote/></Operations></" + entity + ">");

            Assert.Equal(Response.ReturnStatusEnum.Failed, run.Operation.ReturnStatus);
            // Each entity type words its message for an unknown operation differently, so the full
            // text is compared.
            Assert.Equal(message, run.Operation.ExceptionMessage);
        }

        #endregion Requests that fail
    }
}
