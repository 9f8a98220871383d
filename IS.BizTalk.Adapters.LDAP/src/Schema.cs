/*
 * Runs a batch of schema queries against Active Directory and writes each result into a response
 * entity. Execute walks the child elements of the Operations XML, gets an operation record from
 * CreateOperationRecord with a running index, and dispatches by element name to either the class
 * listing or the attribute listing for one named class. Each listing replaces the record's
 * SearchResult and adds one entry per schema item, with its flags and identifiers stored as string
 * properties. A failure is recorded on its operation record and rethrown, which ends the batch;
 * records of earlier operations keep their results.
 */
using Primer.Common.ActiveDirectory;
using Primer.Common.XML;
using System;
using System.Diagnostics;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Security.Principal;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace IS.BizTalk.Adapters.LDAP
{
    public class Schema : LDAPHelper
    {
        #region Class Public Properties
        /// <summary>
        /// When left null, Execute does nothing at all.
        /// </summary>
        XElement _operations;

        public XElement Operations
        {
            get { return _operations; }
            set { _operations = value; }
        }
        #endregion Class Public Properties

        public void Execute(Response.Entity entity, ActiveDirectoryHelper adHelper)
        {
            if (Operations != null)
            {
                // Zero-based position of the operation element, passed to CreateOperationRecord;
                // the second element, for example, gets index 1.
                int index = 0;

                foreach (var operation in Operations.Elements())
                {
                    var op = CreateOperationRecord(entity, index, operation);

                    var sw = Stopwatch.StartNew();

                    try
                    {
                        // XName.ToString includes any namespace in braces, so only elements
                        // without a namespace can match these cases; any other name falls to the
                        // default case.
                        switch (operation.Name.ToString())
                        {
                            case "GetAllClasses":
                                {
                                    // GetAllClasses sets RecordsFoundCount itself, so unlike the
                                    // attribute cases nothing is counted here.
                                    GetAllClasses(adHelper, op);
                                    op.ReturnStatus = Response.ReturnStatusEnum.Success;
                                    break;
                                }
                            case "GetAllMandatoryAttributes":
                                {
                                    var className = XElementHelper.Attribute(operation, "className", true);
                                    GetAllProperties(className, adHelper, op, Primer.Common.ActiveDirectory.SCHEMA_PROPERTIES_ENUM.Mandatory);
                                    // The count is taken from the entries just added, which equals
                                    // the value GetAllProperties returns.
                                    op.RecordsFoundCount = op.SearchResult.DirectoryEntries.Entries.Count();
                                    op.ReturnStatus = Response.ReturnStatusEnum.Success;
                                    break;
                                }
                            case "GetAllOptionalAttributes":
                                {
                                    var className = XElementHelper.Attribute(operation, "className", true);
                                    GetAllProperties(className, adHelper, op, Primer.Common.ActiveDirectory.SCHEMA_PROPERTIES_ENUM.Optional);
                                    op.RecordsFoundCount = op.SearchResult.DirectoryEntries.Entries.Count();
                                    op.ReturnStatus = Response.ReturnStatusEnum.Success;
                                    break;
                                }
                            default:
                                {
                                    // The status is set before throwing, and the catch block below
                                    // sets it again and records the message.
                                    op.ReturnStatus = Response.ReturnStatusEnum.Failed;
                                    throw new NotImplementedException(
                                    string.Format("Schema Batch operation failed. Invalid operation provided. Operation '{0}' is not recognized and cannot be executed.",
                                        operation.Name));
                                    
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        op.ReturnStatus = Response.ReturnStatusEnum.Failed;
                        op.ExceptionMessage = ex.Message;
                        // The message is removed from the full exception text because
                        // ExceptionMessage already holds it. The text is appended, so anything
                        // already in this field is kept.
                        op.ExceptionMessageExtended += ex.ToString().Replace(ex.Message, "");
                        // Rethrowing keeps the original stack trace and stops the loop, so later
                        // operation elements are never executed.
                        throw;
                    }
                    finally
                    {
                        sw.Stop();
                        // The duration in milliseconds covers the dispatch and the helper's work,
                        // and is recorded for failed operations as well.
                        op.ExecutionDuration = sw.ElapsedMilliseconds;
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Lists the mandatory or optional attributes of className as entries on the operation's
        /// new SearchResult and returns how many it added.
        /// </summary>
        private int GetAllProperties(string className, ActiveDirectoryHelper adHelper,
            Response.Operation operation, SCHEMA_PROPERTIES_ENUM propertiesToReturn)
        {
            // The schema is fetched first, and its properties are then filtered by className and
            // by the mandatory or optional selection.
            var schemaProperties = adHelper.GetActiveDirectorySchemaProperties(adHelper.GetActiveDirectorySchema(), propertiesToReturn, className);

            var count = 0;

            // Any earlier SearchResult on this operation is replaced, so results never accumulate
            // across calls.
            operation.SearchResult = new Response.SearchResult();

            foreach (ActiveDirectorySchemaProperty schemaProperty in schemaProperties)
            {
                var de = new Response.DirectoryEntry();

                operation.SearchResult.DirectoryEntries.Add(de);

                de.Name = schemaProperty.Name;
                // The index is the zero-based position in this result; the third attribute listed
                // gets 2.
                de.index = count;

                // Description is added only when non-empty, and Oid below follows the same rule,
                // so entries can differ in how many properties they carry.
                if (!string.IsNullOrEmpty(schemaProperty.Description))
                    de.Properties.Add(new Response.Property() { name = "Description", value = schemaProperty.Description });

                de.Properties.Add(new Response.Property() { name = "IsDefunct", value = schemaProperty.IsDefunct.ToString() });
                de.Properties.Add(new Response.Property() { name = "IsIndexed", value = schemaProperty.IsIndexed.ToString() });
                de.Properties.Add(new Response.Property() { name = "IsInAnr", value = schemaProperty.IsInAnr.ToString() });
                de.Properties.Add(new Response.Property() { name = "IsIndexedOverContainer", value = schemaProperty.IsIndexedOverContainer.ToString() });
                de.Properties.Add(new Response.Property() { name = "IsInGlobalCatalog", value = schemaProperty.IsInGlobalCatalog.ToString() });
                de.Properties.Add(new Response.Property() { name = "IsOnTombstonedObject", value = schemaProperty.IsOnTombstonedObject.ToString() });
                de.Properties.Add(new Response.Property() { name = "IsSingleValued", value = schemaProperty.IsSingleValued.ToString() });
                de.Properties.Add(new Response.Property() { name = "IsTupleIndexed", value = schemaProperty.IsTupleIndexed.ToString() });

                if (!string.IsNullOrEmpty(schemaProperty.Oid))
                    de.Properties.Add(new Response.Property() { name = "Oid", value = schemaProperty.Oid.ToString() });

                de.Properties.Add(new Response.Property() { name = "SchemaGuid", value = schemaProperty.SchemaGuid.ToString() });
                // Enum.GetName gives the symbolic syntax name rather than its number, and returns
                // null for a value the enum does not define.
                de.Properties.Add(new Response.Property() { name = "Syntax", value = Enum.GetName(typeof(ActiveDirectorySyntax), schemaProperty.Syntax) });
                count++;

                // Each schema property is disposed once its values have been copied into the
                // entry.
                schemaProperty.Dispose();

            }
            return count;
        }

        /// <summary>
        /// Lists every schema class as an entry on the operation's SearchResult, setting
        /// RecordsFoundCount from the collection size before any entry is built.
        /// </summary>
        private void GetAllClasses(ActiveDirectoryHelper adHelper, Response.Operation operationResponse)
        {
            var schemaClassCollection = adHelper.GetAllSchemaClasses();

            var count = 0;

            if (schemaClassCollection != null)
            {
                operationResponse.SearchResult = new Response.SearchResult();
                // The found count comes from the collection's own Count rather than from the
                // loop's counter.
                operationResponse.RecordsFoundCount = schemaClassCollection.Count;
            }

            foreach (ActiveDirectorySchemaClass schemaClass in schemaClassCollection)
            {
                var de = new Response.DirectoryEntry();

                operationResponse.SearchResult.DirectoryEntries.Add(de);

                // The class's backing DirectoryEntry is opened to read SchemaClassName, which the
                // schema class object does not expose, and disposed right after.
                using (var directoryEntry = schemaClass.GetDirectoryEntry())
                    de.SchemaClassName = directoryEntry.SchemaClassName;
                de.Name = schemaClass.Name;
                // As with attributes, index is the zero-based position of the class in this
                // result.
                de.index = count;

                if (!string.IsNullOrEmpty(schemaClass.Description))
                    de.Properties.Add(new Response.Property() { name = "Description", value = schemaClass.Description });

                de.Properties.Add(new Response.Property() { name = "IsDefunct", value = schemaClass.IsDefunct.ToString() });
                // Oid is added here even when empty, unlike in the attribute listing.
                de.Properties.Add(new Response.Property() { name = "Oid", value = schemaClass.Oid });
                // The "D" format writes 32 hexadecimal digits in hyphen-separated groups of 8, 4,
                // 4, 4 and 12.
                de.Properties.Add(new Response.Property() { name = "SchemaGuid", value = schemaClass.SchemaGuid.ToString("D") });
                count++;

                // Each schema class is disposed after its values are copied.
                schemaClass.Dispose();

            }
        }
    }
}
