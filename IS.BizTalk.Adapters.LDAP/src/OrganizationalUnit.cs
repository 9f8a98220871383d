/*
 * Runs a request's organizational-unit operations against the directory and writes what each one
 * found and changed into its response record. Execute walks the operation elements in order, and
 * every case except Create goes through ChangeEach, which searches with the With options, records
 * each match and applies the operation's change to it. Create also uses ChangeEach, adding a child
 * OU under each match. A failure marks the record Failed and is rethrown, so later operations do
 * not run.
 */
using IS.BizTalk.Adapters.LDAP.Response;
using Primer.Common.ActiveDirectory;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.Xml.Linq;
using DirectoryEntry = System.DirectoryServices.DirectoryEntry;
using SearchResult = IS.BizTalk.Adapters.LDAP.Response.SearchResult;

namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// The organizational units matched by With, and the operations a request runs on them:
    /// Select, Create (a child OU under each match), Update, Delete, Rename and MoveTo.
    /// </summary>
    public class OrganizationalUnit : LDAPHelper
    {
        public With With { get; set; }

        public XElement Operations { get; set; }

        /// <summary>
        /// Runs every child element of Operations in order; the element name selects the
        /// operation, and the first failure ends the batch.
        /// </summary>
        public void Execute(Entity entity, ActiveDirectoryHelper adHelper)
        {
            // With no Operations element nothing runs and no operation record is made.
            if (Operations != null)
            {
                // Counts only completed operations; a failure rethrows and ends the loop, so ids
                // run 0, 1, 2 with no gaps.
                int operationRecordId = 0;
                foreach (XElement operationXElement in Operations.Elements())
                {
                    Operation operationResponse = CreateOperationRecord(entity, operationRecordId, operationXElement);
                    // Started per operation; the finally block stores the time even when the
                    // operation fails.
                    Stopwatch operationStopWatch = Stopwatch.StartNew();
                    try
                    {
                        switch (operationXElement.Name.ToString())
                        {
                            case "Select":
                                // Passing no change fills only SearchResult, so a Select record
                                // has no OperationResult.
                                ChangeEach(adHelper, operationResponse, null);
                                break;
                            case "Create":
                                CreateOperation(adHelper, operationXElement, operationResponse);
                                break;
                            case "Update":
                                // The properties are read once and the same list is written to
                                // every matching OU.
                                List<ActiveDirectoryProperty> props = GetProperties(operationXElement);
                                ChangeEach(adHelper, operationResponse, (de, i) =>
                                {
                                    adHelper.Update(de, props);
                                    // Re-reading the cache makes the response show the values as
                                    // stored, not the cached ones.
                                    de.RefreshCache();
                                    return CreateDirectoryEntryResponse(operationResponse, i, de, With.returnProperties);
                                });
                                break;
                            case "Delete":
                                ChangeEach(adHelper, operationResponse, (de, i) =>
                                {
                                    // Recorded before the entry is gone.
                                    Response.DirectoryEntry deleted = CreateDirectoryEntryResponse(operationResponse, i, de, With.returnProperties);
                                    adHelper.Delete(de);
                                    return deleted;
                                });
                                break;
                            case "Rename":
                                string name = XElementHelper.Attribute(operationXElement, "name", true);
                                ChangeEach(adHelper, operationResponse, (de, i) =>
                                {
                                    // Every match gets the same new name, built as "OU=<name>".
                                    de.Rename(string.Format("{0}={1}", "OU", name));
                                    de.CommitChanges();
                                    // CommitChanges writes the rename; the refresh makes the
                                    // response carry the new name.
                                    de.RefreshCache();
                                    return CreateDirectoryEntryResponse(operationResponse, i, de, With.returnProperties);
                                });
                                break;
                            case "MoveTo":
                                // CN and OU may be absent; DC is passed with the required flag,
                                // and the path is built once for all matches.
                                string newLocationPath = adHelper.GetDistinguishedName(XElementHelper.AttributeValueNull(operationXElement, "CN")
                                                                                       , XElementHelper.AttributeValueNull(operationXElement, "OU")
                                                                                       , XElementHelper.Attribute(operationXElement, "DC", true));
                                ChangeEach(adHelper, operationResponse, (de, i) =>
                                {
                                    // A target entry is opened for each match, with the
                                    // credentials of ConnectionInfo.
                                    using (DirectoryEntry newLocation = new DirectoryEntry(newLocationPath, ConnectionInfo.UserName, ConnectionInfo.Password, ConnectionInfo.AuthenticationType))
                                    {
                                        // The OU's relative name is read off its path before the
                                        // move, and the OU is read again under it at its new location.
                                        string unitName = GetRelativeName(de.Path);
                                        adHelper.Move(de, newLocation);
                                        // Found by relative name under the target, then disposed
                                        // once its response is built.
                                        using (DirectoryEntry movedUnit = newLocation.Children.Find(unitName))
                                            return CreateDirectoryEntryResponse(operationResponse, i, movedUnit, With.returnProperties);
                                    }
                                });
                                break;
                            default:
                                // An unknown element name fails the operation and, through the
                                // rethrow below, the batch.
                                throw new NotImplementedException(string.Format("OrganizationalUnit Batch operation failed. Invalid operation provided. Operation '{0}' is not recognized and cannot be executed.", operationXElement.Name));
                        }
                        operationRecordId++;
                    }
                    catch (Exception ex)
                    {
                        // An empty result is dropped so the record shows none; a partial one is
                        // kept. With three matches and a failure on the second, the first changed
                        // entry stays; a failure on the first leaves OperationResult null.
                        if (operationResponse.OperationResult != null && operationResponse.OperationResult.DirectoryEntries.Entries.Count == 0) operationResponse.OperationResult = null;
                        operationResponse.ExceptionMessage = ex.Message;
                        // Appends the type and stack trace without repeating the message, e.g.
                        // "System.InvalidOperationException: msg\r\n at ..." becomes
                        // "System.InvalidOperationException: \r\n at ...".
                        operationResponse.ExceptionMessageExtended += ex.ToString().Replace(ex.Message, "");
                        operationResponse.ReturnStatus = ReturnStatusEnum.Failed;
                        throw;
                    }
                    finally
                    {
                        operationStopWatch.Stop();
                        operationResponse.ExecutionDuration = operationStopWatch.ElapsedMilliseconds;
                        Trace.WriteLine(string.Format("Operation took '{0}' milliseconds.", operationResponse.ExecutionDuration));
                    }
                }
            }
        }

        /// <summary>
        /// Called when the search found no OU: with expectedMatchCount given, the operation fails.
        /// </summary>
        private void EvaluateExpectedMatchCount(Operation operationResponse)
        {
            // Set before the possible throw so a failed record still shows zero found.
            operationResponse.RecordsFoundCount = 0;
            // Any non-empty expectedMatchCount fails when nothing matched, whatever number it
            // holds.
            if (!string.IsNullOrEmpty(With.expectedMatchCount))
                throw new InvalidOperationException(string.Format("OrganizationalUnit operations failed and data was requested. expectedMatchCount={0}. CN Part is '{1}'.", With.expectedMatchCount, With.CN));
        }

        /// <summary>
        /// Records every matching OU as found, and, given a change, applies it to each and records
        /// the entry it returns as the operation's result.
        /// </summary>
        private void ChangeEach(ActiveDirectoryHelper adHelper, Operation operationResponse, Func<DirectoryEntry, int, Response.DirectoryEntry> change)
        {
            // The collection is disposed when the loop ends; a null result counts as no match.
            using (SearchResultCollection sr = adHelper.FindOUs(With.searchFilter, With.searchScope, false, With.sizeLimit, With.expectedMatchCount, string.Empty))
            {
                if (sr != null && sr.Count > 0)
                {
                    operationResponse.RecordsFoundCount = sr.Count;
                    operationResponse.SearchResult = new SearchResult();
                    // Created only for operations that change entries, so Select records have
                    // none.
                    if (change != null)
                        operationResponse.OperationResult = new OperationResult();
                    for (int i = 0; i < sr.Count; i++)
                    {
                        // The same index i goes on the search record and on the changed entry, so
                        // the two lists line up match by match.
                        operationResponse.SearchResult.DirectoryEntries.Add(CreateDirectoryEntryResponse(operationResponse, i, sr[i], With.returnProperties
                                                                                                         , GetName(sr[i]), sr[i].Path, GetObjectCategory(sr[i])));
                        if (change != null)
                        {
                            // The entry is disposed as soon as the change returns, so the change
                            // must build its response before returning.
                            using (DirectoryEntry de = sr[i].GetDirectoryEntry())
                            {
                                operationResponse.OperationResult.DirectoryEntries.Add(change(de, i));
                            }
                        }
                    }
                }
                else
                {
                    EvaluateExpectedMatchCount(operationResponse);
                }
            }
        }

        /// <summary>
        /// Creates the OU named by the name attribute under each matching OU; one that exists
        /// already is updated only when allowUpdateIfExists is true.
        /// </summary>
        private void CreateOperation(ActiveDirectoryHelper adHelper, XElement operationXElement, Operation operationResponse)
        {
            List<ActiveDirectoryProperty> props = GetProperties(operationXElement);
            string name = XElementHelper.Attribute(operationXElement, "name", true);
            ChangeEach(adHelper, operationResponse, (de, i) =>
            {
                // ChildExists looks for "OU=<name>" directly under the matched OU.
                DirectoryEntry organizationalUnit = adHelper.ChildExists("OU", name, de);
                if (organizationalUnit != null)
                {
                    // An existing OU is only updated, never created again, and its response comes
                    // from that existing entry.
                    if (XElementHelper.AttributeValueNull(operationXElement, "allowUpdateIfExists", false))
                        adHelper.Update(organizationalUnit, props);
                    else
                        throw new InvalidOperationException(string.Format("Create operation failed. OrganizationalUnit '{0}' already exists and update was not allowed by parameter 'allowUpdateIfExists' since it's value is false.", organizationalUnit.Name));
                }
                else
                {
                    // A new OU gets object class organizationalUnit and the operation's
                    // properties.
                    organizationalUnit = adHelper.Create("OU", name, "organizationalUnit", props, de);
                }
                return CreateDirectoryEntryResponse(operationResponse, i, organizationalUnit, With.returnProperties);
            });
        }
    }
}
