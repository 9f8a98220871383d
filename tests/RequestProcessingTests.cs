/*
 * Calls the LDAP adapter's request handling directly. The private GetBatches is invoked through
 * reflection to read a request stream into batches, and it returns the batches guid, the exception
 * flag and the pass-through content as out arguments. Other tests serialize a hand-built failed
 * response to XML, run an XSLT over it, build the endpoint's reply message, and clear the adapter
 * configuration from a message context.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Transactions;
using System.Xml.Linq;
using BizTalkHost;
using IS.BizTalk.Adapters.LDAP;
using Microsoft.BizTalk.Message.Interop;
using Primer.Common.ActiveDirectory;
using Xunit;
using Batch = IS.BizTalk.Adapters.LDAP.Batch;

namespace Tests
{
    /// <summary>
    /// The request processing behind the licence check, called the way LDAP.Execute and the
    /// endpoint call it.
    /// </summary>
    public class RequestProcessingTests
    {
        /// <summary>
        /// GetBatches gives every entity it parses this connection, as the OrganizationalUnit check
        /// shows.
        /// </summary>
        private static readonly ConnectionInfo connection = new ConnectionInfo { DSAServer = "127.0.0.1", DSAServerPort = 389 };

        /// <summary>
        /// Two batches. The first sets every batch and With attribute and holds two entities. The
        /// second leaves the attributes out to show the defaults and carries Group, Schema and AD.
        /// </summary>
        private const string REQUEST =
            "<Request><Batches guid='6f9619ff-8b86-d011-b42d-00cf4fc964ff' returnResponseMessageOnExceptions='true'>"
            + "<Batch guid='0c9d7a8e-3f5b-4c1e-9a3d-2b7e5f1a4c6d' continueOnError='true' transactionScopeOption='Required'>"
            + "<User><With DC='dc=example,dc=org' OU='ou=People' CN='cn=ann' searchScope='OneLevel' sizeLimit='5' expectedMatchCount='1'"
            + " searchFilter='(mail=*)' returnProperties='cn, mail'/><Operations><Select/></Operations></User>"
            + "<OrganizationalUnit><With DC='dc=example,dc=org'/><Operations><Select/></Operations></OrganizationalUnit></Batch>"
            + "<Batch guid='1c9d7a8e-3f5b-4c1e-9a3d-2b7e5f1a4c6d'><Group><With DC='dc=example,dc=org'/></Group><Schema/><AD/></Batch>"
            + "</Batches><PassThruContent><First>1</First><Second/></PassThruContent></Request>";

        [Fact]
        public void GetBatchesReadsTheRequest()
        {
            LDAP ldap = new LDAP { ConnectionInfo = connection };
            // Slots 1 to 3 are out parameters, and Invoke writes their values back into this
            // array.
            object[] args = { new MemoryStream(Encoding.UTF8.GetBytes(REQUEST)), null, null, null };
            List<Batch> batches = (List<Batch>)typeof(LDAP).GetMethod("GetBatches", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ldap, args);

            Assert.Equal(new Guid("6f9619ff-8b86-d011-b42d-00cf4fc964ff"), args[1]);
            Assert.True((bool)args[2]);
            // The out value prints as the first child of PassThruContent, without the wrapping
            // element.
            Assert.Equal("<First>1</First>", args[3].ToString());
            Assert.Equal(2, batches.Count);

            Batch first = batches[0];
            Assert.Equal(new Guid("0c9d7a8e-3f5b-4c1e-9a3d-2b7e5f1a4c6d"), first.guid);
            Assert.True(first.continueOnError);
            Assert.Equal(TransactionScopeOption.Required, first.transactionScopeOption);
            With with = first.User.With;
            // The space after the comma in returnProperties is dropped, so "cn, mail" becomes
            // "cn,mail", and expectedMatchCount stays a string.
            Assert.Equal(new[] { "dc=example,dc=org", "ou=People", "cn=ann", "1", "(mail=*)", "cn,mail" },
                new[] { with.DC, with.OU, with.CN, with.expectedMatchCount, with.searchFilter, with.returnProperties });
            Assert.Equal(SearchScope.OneLevel, with.searchScope);
            // sizeLimit is parsed to a number.
            Assert.Equal(5, with.sizeLimit);
            Assert.Equal("Select", first.User.Operations.Elements().Single().Name.LocalName);
            Assert.Equal("127.0.0.1", first.OrganizationalUnit.ConnectionInfo.DSAServer);
            // Entities absent from the batch are left null.
            Assert.Null(first.Group);

            Batch second = batches[1];
            // Missing attributes give the defaults: continueOnError false, transaction scope
            // Suppress, search scope Base and an empty OU.
            Assert.False(second.continueOnError);
            Assert.Equal(TransactionScopeOption.Suppress, second.transactionScopeOption);
            Assert.Equal(SearchScope.Base, second.Group.With.searchScope);
            Assert.Equal("", second.Group.With.OU);
            Assert.NotNull(second.Schema);
            Assert.NotNull(second.AD);
            Assert.Null(second.User);
        }

        [Fact]
        public void OptionalPathPartMayBeLeftOut()
        {
            XElement member = XElement.Parse("<Member CN='cn=ann' DC='dc=example,dc=org'/>");

            // With the last argument false, a missing OU reads as an empty string, and a present
            // CN comes back unchanged.
            Assert.Equal("", member.Attribute("OU", PathPartEnum.OU, false));
            Assert.Equal("cn=ann", member.Attribute("CN", PathPartEnum.CN, false));
        }

        /// <summary>
        /// A response as Execute leaves it after a failure with returnResponseMessageOnExceptions.
        /// </summary>
        private static IS.BizTalk.Adapters.LDAP.Response.LDAPResponse FailedResponse()
        {
            var response = new IS.BizTalk.Adapters.LDAP.Response.LDAPResponse();
            response.PassThruContent = XElement.Parse("<First>1</First>");
            response.Batches.guid = new Guid("6f9619ff-8b86-d011-b42d-00cf4fc964ff");
            response.Batches.Summary.LicenseInformation = "Customer";
            response.Batches.Summary.ExceptionMessage = "broken";
            // The ampersand checks that serialization escapes it and that parsing reads it back as
            // typed.
            response.Batches.Summary.ExceptionMessageExtended = "dump & trace";
            response.Batches.Summary.ReturnStatus = IS.BizTalk.Adapters.LDAP.Response.ReturnStatusEnum.Warning;
            // One batch with one entity, operation, entry and property, so each level of nesting
            // shows up once in the XML.
            var batch = new IS.BizTalk.Adapters.LDAP.Response.Batch { index = 0 };
            batch.BatchSummary.ReturnStatus = IS.BizTalk.Adapters.LDAP.Response.ReturnStatusEnum.Failed;
            var entity = new IS.BizTalk.Adapters.LDAP.Response.Entity { Name = "User", With = new With { DC = "dc=example,dc=org" } };
            var operation = new IS.BizTalk.Adapters.LDAP.Response.Operation { Name = "Select", SearchResult = new IS.BizTalk.Adapters.LDAP.Response.SearchResult() };
            var entry = new IS.BizTalk.Adapters.LDAP.Response.DirectoryEntry { Name = "cn=ann", index = 0 };
            entry.Properties.Add(new IS.BizTalk.Adapters.LDAP.Response.Property { name = "mail", value = "ann@example.org" });
            operation.SearchResult.DirectoryEntries.Add(entry);
            entity.Operations.Add(operation);
            batch.Entities.Add(entity);
            response.Batches.AddBatch(batch);
            return response;
        }

        [Fact]
        public void ResponseIsSerializedWithStatusAndExceptionFields()
        {
            // ObjectToXmlStream returns the stream rewound to its start, ready to read.
            Stream stream = new LDAP().ObjectToXmlStream(FailedResponse());

            Assert.Equal(0, stream.Position);
            string xml = new StreamReader(stream).ReadToEnd();
            // The text starts with the bare root tag, so no XML declaration precedes it and the
            // root carries no attributes.
            Assert.StartsWith("<LDAPResponse>", xml);
            XElement batches = XElement.Parse(xml).Element("Batches");
            Assert.Equal("6f9619ff-8b86-d011-b42d-00cf4fc964ff", (string)batches.Attribute("guid"));
            XElement summary = batches.Element("Summary");
            Assert.Equal("Warning", (string)summary.Element("ReturnStatus"));
            Assert.Equal("broken", (string)summary.Element("ExceptionMessage"));
            Assert.Equal("dump & trace", (string)summary.Element("ExceptionMessageExtended"));
            XElement batch = batches.Element("Batch");
            Assert.Equal("Failed", (string)batch.Element("BatchSummary").Element("ReturnStatus"));
            XElement operation = batch.Element("Entities").Element("Entity").Element("Operations").Element("Operation");
            Assert.Equal("Select", (string)operation.Attribute("name"));
            XElement property = operation.Element("SearchResult").Element("DirectoryEntries").Element("DirectoryEntry").Element("Properties").Element("Property");
            Assert.Equal("ann@example.org", (string)property.Attribute("value"));
            // An operation that holds only a search result writes no OperationResult element.
            Assert.Null(operation.Element("OperationResult"));
            Assert.Equal("1", (string)XElement.Parse(xml).Element("PassThruContent").Element("First"));
        }

        [Fact]
        public void TransformAppliesTheStylesheetOfXsltFilePath()
        {
            string stylesheet = Path.GetTempFileName();
            try
            {
                File.WriteAllText(stylesheet, "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:output omit-xml-declaration='yes'/>"
                    + "<xsl:template match='/'><Status><xsl:value-of select='/LDAPResponse/Batches/Summary/ReturnStatus'/></Status></xsl:template></xsl:stylesheet>");
                LDAP ldap = new LDAP();
                Stream response = ldap.ObjectToXmlStream(FailedResponse());
                // The position is left at the end to check that Transform rewinds its input before
                // reading.
                response.Position = response.Length;

                Assert.Equal("<Status>Warning</Status>", new StreamReader(ldap.Transform(response, stylesheet)).ReadToEnd());
                // A null response gives null rather than an exception.
                Assert.Null(ldap.Transform(null, stylesheet));
            }
            finally
            {
                File.Delete(stylesheet);
            }
            // The finally has deleted the stylesheet, so this path no longer exists and Transform
            // throws a plain Exception saying so.
            Exception missing = Assert.Throws<Exception>(() => new LDAP().Transform(new MemoryStream(), stylesheet));
            Assert.Contains("does not exist", missing.Message);
        }

        [Fact]
        public void ReplyIsBuiltFromTheResponseAndAdapterConfigIsCleared()
        {
            Host host = new Host();
            // Opens an endpoint on an adapter loaded from a minimal handler configuration, using
            // the helper from the runtime adapter tests.
            object endpoint = RuntimeAdapterTests.Endpoint(host.Load("<LicenseKey/>"));
            MethodInfo build = endpoint.GetType().GetMethod("BuildResponseMessage", BindingFlags.NonPublic | BindingFlags.Instance);
            MemoryStream response = new MemoryStream(Encoding.UTF8.GetBytes("<LDAPResponse/>"));
            // Left at its end, so the check below shows that building the reply rewinds it.
            response.Position = response.Length;

            IBaseMessage reply = (IBaseMessage)build.Invoke(endpoint, new object[] { response });
            // The reply's body holds the very same stream instance.
            Assert.Same(response, reply.BodyPart.Data);
            Assert.Equal(0, response.Position);
            // No response stream gives no reply message.
            Assert.Null(build.Invoke(endpoint, new object[] { null }));

            IBaseMessage message = new BaseMessageFactory().CreateMessage();
            message.Context.Write("AdapterConfig", Host.ADAPTER_NAMESPACE, "<LDAPProperties><Port>389</Port></LDAPProperties>");
            endpoint.GetType().GetMethod("ClearAdapterConfig").Invoke(endpoint, new object[] { message.Context });
            // Clearing writes an empty string over the adapter configuration rather than removing
            // the property.
            Assert.Equal("", message.Context.Read("AdapterConfig", Host.ADAPTER_NAMESPACE));
        }
    }
}
