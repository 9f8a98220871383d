/*
 * Runs a batch of user operations against a directory through an ActiveDirectoryHelper and fills
 * one Response.Operation record per operation. Execute walks the children of Operations in
 * document order and dispatches on each element's name. It times each call and records any
 * exception on the current record before rethrowing it, which ends the batch. Each operation finds
 * users through FindUsers using the shared With settings. It adds each match to SearchResult,
 * applies its change where it has one, and adds the entry's state after the change to
 * OperationResult. When nothing matches, EvaluateExpectedMatchCount decides whether an empty
 * result is an error. With must be assigned before Execute, since every operation reads it.
 */
using IS.BizTalk.Adapters.LDAP.Response;
using Primer.Common.ActiveDirectory;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Xml.Linq;
using System.Diagnostics;
using DirectoryEntry = System.DirectoryServices.DirectoryEntry;
using SearchResult = System.DirectoryServices.SearchResult;
namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// Both properties are plain get/set wrappers. With holds the search options (searchFilter,
    /// searchScope, sizeLimit, expectedMatchCount, returnProperties, CN) that every operation
    /// reads, and Operations holds the element whose children are the operations to run.
    /// </summary>
    public class User : LDAPHelper
    {
        /// <summary>
        /// Shared by all operations of a batch, so every operation in one Execute call searches
        /// with the same filter, scope, size limit and return properties.
        /// </summary>
        private With _With;
        /// <summary>
        /// Only the direct children of this element are read; their local names select the
        /// operation and their attributes and child elements carry its arguments.
        /// </summary>
        private XElement _Operations;

        public With With
        {
            get { return _With; }
            set { _With = value; }
        }

        public XElement Operations
        {
            get { return _Operations; }
            set { _Operations = value; }
        }

        private void PerformUserOperations(User batchUser)
        {
        }

        /// <summary>
        /// A null Operations makes this a no-op. Otherwise operations run one at a time, in order,
        /// and the first exception stops the loop after its record has been filled in. For example,
        /// with three operations where the second fails, records 0 and 1 exist in the entity and
        /// the third operation is never run or recorded.
        /// </summary>
        public void Execute(Response.Entity entity, ActiveDirectoryHelper adHelper)
        {
            if (this.Operations != null)
            {
                // Passed to CreateOperationRecord as 0, 1, 2 and so on. It only advances after an
                // operation finishes without throwing.
                Int32 operationRecordId = 0;
                foreach (XElement operation in this.Operations.Elements())
                {
                    // operationResponse is used for reporting the result of the operations;
                    Response.Operation operationResponse = CreateOperationRecord(entity, operationRecordId, operation);
                    // Started after the record is created, so the measured time covers only the
                    // dispatched operation and not the record setup.
                    Stopwatch sw = Stopwatch.StartNew();
                    try
                    {
                        // XName.ToString includes the namespace in braces for a namespaced
                        // element, such as "{urn:x}Create", so such an element matches no case and
                        // falls to default.
                        switch (operation.Name.ToString())
                        {
                            case "Create": { CreateOperation(adHelper, operation, operationResponse); break; }
                            case "Update": { UpdateOperation(adHelper, operation, operationResponse); break; }
                            // Delete, Enable, GetGroupMembership, Disable, SelectDisabled,
                            // SelectActive and Select take no element; they work only from the
                            // With settings.
                            case "Delete": { DeleteOperation(adHelper, operationResponse); break; }
                            case "Rename": { RenameOperation(adHelper, operation, operationResponse); break; }
                            case "MoveTo": { MoveToOperation(adHelper, operation, operationResponse); break; }
                            case "AddToGroups": { AddToGroupsOperation(adHelper, operation, operationResponse); break; }
                            case "RemoveFromGroups": { RemoveFromGroupsOperation(adHelper, operation, operationResponse); break; }
                            case "Enable": { EnableOperation(adHelper, operationResponse); break; }
                            case "GetGroupMembership": { GetGroupMembershipOperation(adHelper, operationResponse); break; }
                            case "Disable": { DisableOperation(adHelper, operationResponse); break; }
                            case "SelectDisabled": { SelectDisabledOperation(adHelper, operationResponse); break; }
                            case "SelectActive": { SelectActiveOperation(adHelper, operationResponse); break; }
                            // SelectByDate takes the element as its last argument, unlike the
                            // other handlers.
                            case "SelectByDate": { SelectByDateOperation(adHelper, operationResponse, operation); break; }
                            case "Select": { SelectOperation(adHelper, operationResponse); break; }
                            // The NotExecuted status set here does not last: the catch below
                            // overwrites it with Failed before rethrowing.
                            default:
                                {
                                    operationResponse.ReturnStatus = ReturnStatusEnum.NotExecuted;
                                    throw new NotImplementedException(String.Format("User Batch operation not performed. Invalid operation provided. Operation '{0}' is not recognized and cannot be executed.", operation.Name));
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A DirectoryServicesCOMException also carries the directory's extended
                        // error text, which is appended to the message after a space.
                        DirectoryServicesCOMException directoryException = ex as DirectoryServicesCOMException;
                        if (directoryException != null)
                            operationResponse.ExceptionMessage = String.Format("{0} {1}", ex.Message, directoryException.ExtendedErrorMessage);
                        else
                            operationResponse.ExceptionMessage = ex.Message;
                        // An OperationResult section the operation created but never filled is
                        // dropped so the failed record shows no empty result list.
                        if (operationResponse.OperationResult != null && operationResponse.OperationResult.DirectoryEntries.Entries.Count == 0)
                            operationResponse.OperationResult = null;
                        // The same clean-up for an empty SearchResult, guarded at each level
                        // because the section or its lists may not have been built when the
                        // exception occurred.
                        if (operationResponse.SearchResult != null && operationResponse.SearchResult.DirectoryEntries != null && operationResponse.SearchResult.DirectoryEntries.Entries != null && operationResponse.SearchResult.DirectoryEntries.Entries.Count() == 0)
                            operationResponse.SearchResult = null;
                        operationResponse.ReturnStatus = ReturnStatusEnum.Failed;
                        // The full exception text is appended after any text already there.
                        operationResponse.ExceptionMessageExtended += ex.ToString();
                        // A bare throw keeps the original stack trace; the finally block still
                        // runs before the exception leaves Execute.
                        throw;
                    }
                    finally
                    {
                        // Runs on success and on failure, so every record that was reached gets an
                        // ExecutionDuration in milliseconds.
                        sw.Stop();
                        operationResponse.ExecutionDuration = sw.ElapsedMilliseconds;
                        System.Diagnostics.Trace.WriteLine(String.Format("Operation took '{0}' milliseconds.", operationResponse.ExecutionDuration));
                        // Two full collections are forced after every operation. They run after
                        // the duration has been stored, so they are not counted in
                        // ExecutionDuration.
                        GC.Collect();
                        GC.Collect();
                    }
                    // Skipped when an operation throws, because control has already left the loop.
                    operationRecordId++;
                }
            }
        }

        /// <summary>
        /// Recurses down the InnerException chain, appending each message. For an outer message "A"
        /// whose inner exception has message "B" and that one's inner exception "C", the result is
        /// "A, InnerException: 'B', InnerException: 'C'". With no inner exception the input is
        /// returned unchanged.
        /// </summary>
        private string GetInnerException(string exceptionMessage, Exception exception)
        {
            Exception inner = exception.InnerException;
            if (inner != null)
            {
                string innerExceptionMessage = inner.Message;
                exceptionMessage = String.Format("{0}, InnerException: '{1}'", exceptionMessage, innerExceptionMessage);
                exceptionMessage = GetInnerException(exceptionMessage, inner);
            }
            return exceptionMessage;
        }

        /// <summary>
        /// Called when a search finds nothing. It always resets RecordsFoundCount to 0. An empty
        /// result is an error only when expectedMatchCount is set, in which case the record is
        /// marked Failed and the method throws. Otherwise it returns quietly and leaves
        /// ReturnStatus unchanged.
        /// </summary>
        protected void EvaluateExpectedMatchCount(IS.BizTalk.Adapters.LDAP.Response.Operation operation)
        {
            operation.RecordsFoundCount = 0;
            if (!String.IsNullOrEmpty(this.With.expectedMatchCount))
            {
                operation.ReturnStatus = ReturnStatusEnum.Failed;
                throw new InvalidOperationException(String.Format("No data found. User operation(s) failed and returned data was expected as the With parameter 'expectedMatchCount' is set with value ='{0}'. The CN Part is '{1}' and MUST NOT be provided for Create operations since a user should be created in group (OU). Remove CN part and retry operation IF create operations were part of this batch.", With.expectedMatchCount, With.CN));
            }
        }

        /// <summary>
        /// Builds an extra filter clause from three attributes of the element. For propertyName
        /// "whenChanged", relationalOperator "&gt;=" and a parseable value, the clause is
        /// "(whenChanged&gt;=" followed by the helper's directory date string and ")". It then
        /// reports every match like Select does.
        /// </summary>
        private void SelectByDateOperation(ActiveDirectoryHelper adHelper, Response.Operation operationResponse, XElement operation)
        {
            string searchFilter = string.Empty;
            string value = string.Empty;
            try
            {
                try
                {
                    // Any failure while reading the attributes, parsing the date or formatting it
                    // is replaced below by one exception that lists the three raw attribute
                    // values. The original exception is not kept.
                    value = XElementHelper.AttributeValueNull(operation, "value");
                    DateTime dateTimeValue = DateTime.Parse(value);
                    searchFilter = String.Format("({0}{1}{2})", XElementHelper.AttributeValueNull(operation, "propertyName"), XElementHelper.AttributeValueNull(operation, "relationalOperator"), adHelper.ToADDateString(dateTimeValue));
                }
                catch (Exception)
                {
                    // This exception is caught by the outer catch and wrapped again, so the caller
                    // sees "Failed to perform the SelectByDate operation..." with the parse
                    // message as its inner exception.
                    throw new Exception(String.Format("Failed to parse attributes for search operation SelectByDate. value='{0}', propertyName = '{1}', relationalOperator='{2}'", value, XElementHelper.AttributeValueNull(operation, "propertyName"), XElementHelper.AttributeValueNull(operation, "relationalOperator")));
                }
                // The date clause goes in as the extended filter. On Active Directory, FindUsers
                // may append the user-type clause after it.
                using (SearchResultCollection searchResults = FindUsers(adHelper, false, searchFilter))
                {
                    if (searchResults != null && searchResults.Count > 0)
                    {
                        operationResponse.SearchResult = new Response.SearchResult();
                        operationResponse.RecordsFoundCount = searchResults.Count;
                        for (Int32 i = 0; i < searchResults.Count; i++)
                        {
                            operationResponse.SearchResult.DirectoryEntries.Add(
                                CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                        }
                    }
                    else
                        EvaluateExpectedMatchCount(operationResponse);
                }
            }
            catch (Exception ex)
            {
                operationResponse.ReturnStatus = ReturnStatusEnum.Failed;
                throw new Exception("Failed to perform the SelectByDate operation with provided search options.", ex);
            }
            // Within this class, only SelectByDate sets Success. It is reached when matches were
            // found, or when none were found and no expectedMatchCount was given.
            operationResponse.ReturnStatus = ReturnStatusEnum.Success;
        }

        /// <summary>
        /// A read-only search that reports every match with the configured returnProperties. An
        /// empty result is left to EvaluateExpectedMatchCount, and SearchResult is then never
        /// created.
        /// </summary>
        private void SelectOperation(ActiveDirectoryHelper adHelper, Response.Operation operationResponse)
        {
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.SearchResult = new Response.SearchResult();
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        operationResponse.SearchResult.DirectoryEntries.Add(
                            CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                    }
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// The active check runs on the client after the search, so sizeLimit caps the results
        /// before filtering. RecordsFoundCount starts at the total and drops by one for each
        /// inactive match. For example, 5 results with 2 disabled report 3. The index passed for
        /// each entry is its position in the full search, so the reported indexes can have gaps,
        /// such as 0, 2 and 4.
        /// </summary>
        private void SelectActiveOperation(ActiveDirectoryHelper adHelper, Response.Operation operationResponse)
        {
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    operationResponse.SearchResult = new Response.SearchResult();
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        if (IsActive(searchResults[i]))
                        {
                            operationResponse.SearchResult.DirectoryEntries.Add(
                                        CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                        }
                        else
                            operationResponse.RecordsFoundCount -= 1;
                    }
                    // When every match was inactive, the empty section is removed, but
                    // RecordsFoundCount stays at the computed 0.
                    if (operationResponse.SearchResult.DirectoryEntries.Entries.Count == 0)
                        operationResponse.SearchResult = null;
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// Reads the first value of userAccountControl and tests the account-disabled bit. For 512
        /// the bit is clear, so the account is active. For 514 (512 plus the disabled bit 2) the
        /// account is inactive. A null result or one without the property counts as inactive.
        /// </summary>
        public bool IsActive(SearchResult sr)
        {
            if (sr == null || !sr.Properties.Contains("userAccountControl"))
                return false;
            else
            {
                // A direct cast to int. The property must be present in the result's loaded
                // properties, or the check above returns false first.
                int userAccountControl = (int)sr.Properties["userAccountControl"][0];
                return !Convert.ToBoolean(userAccountControl & (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);
            }
        }

        /// <summary>
        /// The mirror of SelectActiveOperation: matches without userAccountControl count as
        /// inactive, so they are reported here. The count, the index gaps and the removal of an
        /// empty section work the same way.
        /// </summary>
        private void SelectDisabledOperation(ActiveDirectoryHelper adHelper, Response.Operation operationResponse)
        {
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    operationResponse.SearchResult = new Response.SearchResult();
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        if (!IsActive(searchResults[i]))
                        {
                            operationResponse.SearchResult.DirectoryEntries.Add(
                                        CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                        }
                        else
                            operationResponse.RecordsFoundCount -= 1;
                    }
                    if (operationResponse.SearchResult.DirectoryEntries.Entries.Count == 0)
                    {
                        operationResponse.SearchResult = null;
                    }
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// Searches with tombStoneSearch set to true and restores each match with RecoverDeleted.
        /// It records each entry once as found and once after a RefreshCache. Any exception, from
        /// the search or from one restore, is caught and handed to EvaluateExpectedMatchCount. That
        /// call throws only when expectedMatchCount is set; otherwise the method returns with
        /// RecordsFoundCount reset to 0, and objects restored before the failure stay restored.
        /// </summary>
        private void RecoverOperation(ActiveDirectoryHelper adHelper, Response.Operation operationResponse)
        {
            try
            {
                using (SearchResultCollection searchResults = FindUsers(adHelper, true))
                {
                    if (searchResults != null && searchResults.Count > 0)
                    {
                        operationResponse.SearchResult = new Response.SearchResult();
                        operationResponse.OperationResult = new Response.OperationResult();
                        operationResponse.RecordsFoundCount = searchResults.Count;

                        for (Int32 i = 0; i < searchResults.Count; i++)
                        {
                            DirectoryEntry entry = searchResults[i].GetDirectoryEntry();
                            operationResponse.SearchResult.DirectoryEntries.Add(
                                CreateDirectoryEntryResponse(operationResponse,i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                            // The restore goes through the entry fetched from the tombstone
                            // result, and the cache is refreshed so the OperationResult entry
                            // shows the object's state after recovery.
                            adHelper.RecoverDeleted(entry);
                            entry.RefreshCache();
                            operationResponse.OperationResult.DirectoryEntries.Add(
                                CreateDirectoryEntryResponse(operationResponse,i, entry, this.With.returnProperties));
                            entry.Close();
                            entry.Dispose();
                        }
                    }
                    else
                        EvaluateExpectedMatchCount(operationResponse);
                }
            }
            catch (Exception)
            {
                EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// Reports matched users like Select, but makes sure memberOf is among the returned
        /// properties so the groups are included.
        /// </summary>
        private void GetGroupMembershipOperation(ActiveDirectoryHelper adHelper, Response.Operation operationResponse)
        {
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    operationResponse.SearchResult = new Response.SearchResult();
                    // A local copy, so the shared With.returnProperties is not changed for later
                    // operations in the batch.
                    String returnProperties = this.With.returnProperties;
                    if (String.IsNullOrEmpty(returnProperties))
                    {
                        returnProperties = "memberOf";
                    }
                    // A case-sensitive substring test. "cn,mail" becomes "cn,mail,memberOf" and an
                    // empty list becomes "memberOf". A list containing "memberof" in lower case
                    // still gets ",memberOf" appended.
                    if (!(returnProperties.IndexOf("memberOf") > -1))
                    {
                        returnProperties += ",memberOf";
                    }
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        operationResponse.SearchResult.DirectoryEntries.Add(
                            CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                    }
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// Disables each matched user that the helper reports as active, and records every match
        /// both before and after, including users that were already disabled. OperationResult
        /// indexes come from the running count of that list, so they run 0 to n-1.
        /// </summary>
        private void DisableOperation(ActiveDirectoryHelper adHelper, Response.Operation operationResponse)
        {
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.SearchResult = new Response.SearchResult();
                    operationResponse.OperationResult = new Response.OperationResult();
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        DirectoryEntry entry = searchResults[i].GetDirectoryEntry();
                        operationResponse.SearchResult.DirectoryEntries.Add(
                            CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                        // This check uses the helper's IsActive on the live entry, not this
                        // class's IsActive on the search result used by EnableOperation.
                        if (adHelper.IsActive(entry))
                        {
                            adHelper.EnableOrDisableUser(entry, false);
                            // Refreshed only after a change, so the OperationResult entry shows
                            // the new disabled state. Already-disabled users are recorded from the
                            // entry as loaded.
                            entry.RefreshCache();
                        }
                        operationResponse.OperationResult.DirectoryEntries.Add(
                            CreateDirectoryEntryResponse(operationResponse, operationResponse.OperationResult.DirectoryEntries.Entries.Count, entry, this.With.returnProperties));
                        entry.Close();
                        entry.Dispose();
                    }
                    // Every match is added to SearchResult, so this sets the same value as the
                    // total assigned above.
                    operationResponse.RecordsFoundCount = operationResponse.SearchResult.DirectoryEntries.Entries.Count();
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// Enables each matched user that this class's IsActive reports as inactive, which includes
        /// results without userAccountControl. Every match is recorded before and after, with
        /// OperationResult indexes taken from the running count.
        /// </summary>
        private void EnableOperation(ActiveDirectoryHelper adHelper, Response.Operation operationResponse)
        {
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    operationResponse.SearchResult = new Response.SearchResult();
                    operationResponse.OperationResult = new Response.OperationResult();
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        DirectoryEntry entry = searchResults[i].GetDirectoryEntry();
                        operationResponse.SearchResult.DirectoryEntries.Add(
                             CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));

                        // The check reads the search result's properties, so it reflects the state
                        // at search time, not the live entry.
                        if (!IsActive(searchResults[i]))
                        {
                            adHelper.EnableOrDisableUser(entry, true);
                            entry.RefreshCache();
                        }
                        Response.DirectoryEntry result = CreateDirectoryEntryResponse(operationResponse, operationResponse.OperationResult.DirectoryEntries.Entries.Count, entry, this.With.returnProperties);
                        operationResponse.OperationResult.DirectoryEntries.Add(result);
                        entry.Close();
                        entry.Dispose();
                    }
                    operationResponse.RecordsFoundCount = operationResponse.SearchResult.DirectoryEntries.Entries.Count();
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// Removes each matched user from every group that SelectMembers returns for the element's
        /// "Group" entries. OperationResult lists the groups, not the users, indexed 0 upward in
        /// group order. When no groups are returned, OperationResult stays as an empty section.
        /// </summary>
        private void RemoveFromGroupsOperation(ActiveDirectoryHelper adHelper, XElement operation, Response.Operation operationResponse)
        {
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    operationResponse.SearchResult = new Response.SearchResult();
                    operationResponse.OperationResult = new Response.OperationResult();
                    List<DirectoryEntry> groupMembers = SelectMembers(operation, "Group", adHelper);
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        operationResponse.SearchResult.DirectoryEntries.Add(
                             CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                        if (groupMembers != null && groupMembers.Count > 0)
                        {
                            foreach (DirectoryEntry groupDirectoryEntry in groupMembers)
                            {
                                // A fresh user entry is opened for each group and disposed right
                                // after that one removal.
                                using (DirectoryEntry userDirectoryEntry = searchResults[i].GetDirectoryEntry())
                                    adHelper.AddOrRemoveUserFromGroup(userDirectoryEntry, groupDirectoryEntry, false);
                            }
                        }
                    }
                    // The group list is reported once, after all users have been processed, so
                    // each group appears once however many users matched.
                    Int32 grCount = 0;
                    foreach (DirectoryEntry groupDirectoryEntry in groupMembers)
                    {
                        Response.DirectoryEntry result = CreateDirectoryEntryResponse(operationResponse, grCount, groupDirectoryEntry, this.With.returnProperties);
                        operationResponse.OperationResult.DirectoryEntries.Add(result);
                        grCount++;
                    }
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// Adds each matched user to every group that SelectMembers returns for the element's
        /// "Group" entries. One user entry is reused for all of that user's groups and then closed.
        /// OperationResult lists each group once, and it is set to null when there were no groups,
        /// so no empty section is reported.
        /// </summary>
        protected void AddToGroupsOperation(ActiveDirectoryHelper adHelper, XElement operation, Response.Operation operationResponse)
        {
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    operationResponse.SearchResult = new Response.SearchResult();
                    operationResponse.OperationResult = new Response.OperationResult();
                    List<DirectoryEntry> groupMembers = SelectMembers(operation, "Group", adHelper);
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        // Opened before the group loop so a single entry serves all additions for
                        // this user.
                        DirectoryEntry entry = searchResults[i].GetDirectoryEntry();
                        operationResponse.SearchResult.DirectoryEntries.Add(
                             CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                        if (groupMembers != null && groupMembers.Count > 0)
                        {
                            foreach (DirectoryEntry groupDirectoryEntry in groupMembers)
                            {
                                adHelper.AddOrRemoveUserFromGroup(entry, groupDirectoryEntry, true);
                            }
                        }
                        entry.Close();
                        entry.Dispose();
                    }
                    if (groupMembers != null && groupMembers.Count > 0)
                    {
                        Int32 grCount = 0;
                        foreach (DirectoryEntry groupDirectoryEntry in groupMembers)
                        {
                            Response.DirectoryEntry result = CreateDirectoryEntryResponse(operationResponse, grCount, groupDirectoryEntry, this.With.returnProperties);
                            operationResponse.OperationResult.DirectoryEntries.Add(result);
                            grCount++;
                        }
                    }
                    // Non-empty whenever groups were returned, so this only clears the section in
                    // the no-group case.
                    if (operationResponse.OperationResult.DirectoryEntries.Entries.Count == 0)
                        operationResponse.OperationResult = null;
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// Moves each matched user into the container named by the element's CN, OU and DC
        /// attributes. The destination is opened with the ConnectionInfo credentials and
        /// authentication type, once per user. OperationResult holds each user as read back from
        /// its new location, with the same index as its SearchResult entry.
        /// </summary>
        private void MoveToOperation(ActiveDirectoryHelper adHelper, XElement operation, Response.Operation operationResponse)
        {
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    operationResponse.SearchResult = new Response.SearchResult();
                    operationResponse.OperationResult = new Response.OperationResult();
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        DirectoryEntry entry = searchResults[i].GetDirectoryEntry();
                        operationResponse.SearchResult.DirectoryEntries.Add(
                             CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                        // GetDistinguishedName combines the three attribute values into the
                        // destination path. The using block disposes the destination after the
                        // user has been moved and read back.
                        using (DirectoryEntry newLocation = new DirectoryEntry(adHelper.GetDistinguishedName(XElementHelper.AttributeValueNull(operation, "CN"), XElementHelper.AttributeValueNull(operation, "OU"), XElementHelper.Attribute(operation, "DC",true)), ConnectionInfo.UserName, ConnectionInfo.Password, ConnectionInfo.AuthenticationType))
                        {
                            // The relative name is read off the path before the move, which
                            // needs no connection to the search result's entry.
                            string userName = GetRelativeName(entry.Path);
                            adHelper.Move(entry, newLocation);
                            // Each moved user is read again at its new location and reported with
                            // its properties there.
                            using (DirectoryEntry movedEntry = newLocation.Children.Find(userName))
                            {
                                // Built from the entry found under the new container, so the
                                // reported path and properties are those after the move.
                                Response.DirectoryEntry result = CreateDirectoryEntryResponse(operationResponse, i, movedEntry, this.With.returnProperties);
                                operationResponse.OperationResult.DirectoryEntries.Add(result);
                            }
                        }
                        // The original entry is closed after the move and the read-back are done.
                        entry.Close();
                        entry.Dispose();
                    }
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// Renames every matched user to "CN=" plus the element's name attribute, so all matches
        /// receive the same new relative name. Each change is committed and the cache refreshed
        /// before the OperationResult entry is built, so the result shows the new name.
        /// </summary>
        private void RenameOperation(ActiveDirectoryHelper adHelper, XElement operation, Response.Operation operationResponse)
        {
            // Reset first so the record reports 0 even when the search returns null.
            operationResponse.RecordsFoundCount = 0;
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    operationResponse.SearchResult = new Response.SearchResult();
                    operationResponse.OperationResult = new Response.OperationResult();
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        DirectoryEntry entry = searchResults[i].GetDirectoryEntry();
                        operationResponse.SearchResult.DirectoryEntries.Add(
                             CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                        // The naming attribute is fixed as upper-case CN for this operation.
                        entry.Rename(String.Format("{0}={1}", "CN", XElementHelper.Attribute(operation, "name", true)));
                        entry.CommitChanges();
                        entry.RefreshCache();
                        Response.DirectoryEntry result = CreateDirectoryEntryResponse(operationResponse, i, entry, this.With.returnProperties);
                        operationResponse.OperationResult.DirectoryEntries.Add(result);
                        entry.Close();
                        entry.Dispose();
                    }
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// Deletes the found Users from the Directory
        /// </summary>
        private void DeleteOperation(ActiveDirectoryHelper adHelper, Response.Operation operationResponse)
        {
            // Both the SearchResult and the OperationResult entries are built before
            // adHelper.Delete runs, so each record reports the properties the user had before it
            // was deleted. If a delete throws, users deleted earlier in the loop stay deleted.
            operationResponse.RecordsFoundCount = 0;
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    operationResponse.SearchResult = new Response.SearchResult();
                    operationResponse.OperationResult = new Response.OperationResult();
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        // The using block disposes the entry after its deletion, including when
                        // Delete throws.
                        using (DirectoryEntry entry = searchResults[i].GetDirectoryEntry())
                        {
                            operationResponse.SearchResult.DirectoryEntries.Add(
                             CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                            Response.DirectoryEntry result = CreateDirectoryEntryResponse(operationResponse, i, entry, this.With.returnProperties);
                            operationResponse.OperationResult.DirectoryEntries.Add(result);
                            adHelper.Delete(entry);
                        }
                    }
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// For each matched user, applies the element's properties and password, and on Active
        /// Directory its flags. The user is then refreshed and recorded. OperationResult is created
        /// lazily, so it stays null when nothing matched.
        /// </summary>
        private void UpdateOperation(ActiveDirectoryHelper adHelper, XElement operationXElement, Response.Operation operationResponse)
        {
            using (SearchResultCollection searchResults = FindUsers(adHelper, false))
            {
                if (searchResults != null && searchResults.Count > 0)
                {
                    operationResponse.RecordsFoundCount = searchResults.Count;
                    operationResponse.SearchResult = new Response.SearchResult();
                    for (Int32 i = 0; i < searchResults.Count; i++)
                    {
                        DirectoryEntry entry = searchResults[i].GetDirectoryEntry();
                        operationResponse.SearchResult.DirectoryEntries.Add(
                             CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                        // Parsed again for each user from the same element, so every match
                        // receives identical property values.
                        List<ActiveDirectoryProperty> props = GetProperties(operationXElement);
                        adHelper.Update(entry, props);
                        string userFlags = XElementHelper.AttributeValueNull(operationXElement, "flags");
                        string removeFlags = XElementHelper.AttributeValueNull(operationXElement, "removeflags");
                        string password = XElementHelper.ElementValueNull(operationXElement, "password");
                        // Called for every user whether or not the element has a password child.
                        // Any handling of a missing value is left to the helper.
                        adHelper.SetPassword(password, entry);
                        // Flags are applied only on Active Directory and only when the element has
                        // a flags or removeflags attribute. Props are passed along with them.
                        if (adHelper.IsActiveDirectory && (!String.IsNullOrEmpty(userFlags) || !String.IsNullOrEmpty(removeFlags)))
                        {
                            adHelper.SetUserAccountControl(userFlags, removeFlags, entry, props);
                        }
                        // Reloads the entry's properties so the recorded result shows the values
                        // after the update.
                        entry.RefreshCache();
                        // The result section is created with the first updated entry.
                        if (operationResponse.OperationResult == null)
                            operationResponse.OperationResult = new Response.OperationResult();
                        Response.DirectoryEntry result = CreateDirectoryEntryResponse(operationResponse, i, entry, this.With.returnProperties);
                        operationResponse.OperationResult.DirectoryEntries.Add(result);
                        entry.Close();
                        entry.Dispose();
                    }
                }
                else
                    EvaluateExpectedMatchCount(operationResponse);
            }
        }

        /// <summary>
        /// Delegates with an empty extended filter, so only the With settings and the type clause
        /// shape the search.
        /// </summary>
        protected SearchResultCollection FindUsers(ActiveDirectoryHelper adHelper, Boolean tombStoneSearch)
        {
            return FindUsers(adHelper, tombStoneSearch, String.Empty);
        }

        /// <summary>
        /// Every search is passed With's searchScope, sizeLimit and expectedMatchCount. On Active
        /// Directory a custom searchFilter gets the sAMAccountType clause added to the extended
        /// filter, unless the filter already contains it. For example, searchFilter "(cn=a*)" with
        /// SelectByDate's "(whenChanged&gt;=X)" gives the extended filter
        /// "(whenChanged&gt;=X)(sAMAccountType=805306368)". Without a searchFilter, a fixed user or
        /// person filter is used and the extended filter is passed unchanged.
        /// </summary>
        protected SearchResultCollection FindUsers(ActiveDirectoryHelper adHelper, Boolean tombStoneSearch, string extendedSearchFilter)
        {
            if (!String.IsNullOrEmpty(this.With.searchFilter))
            {
                // The check trims and lower-cases both sides, so "(SAMACCOUNTTYPE=805306368)" in
                // the caller's filter also counts as present. A filter for a non-Active Directory
                // server gets no clause added.
                if (adHelper.IsActiveDirectory &&
                    this.With.searchFilter.Trim().ToLower().IndexOf("(sAMAccountType=805306368)".ToLower()) == -1)
                {
                    // Appended to the parameter, so any clause the caller passed, such as
                    // SelectByDate's date test, is kept ahead of it.
                    extendedSearchFilter += "(sAMAccountType=805306368)";
                }
                return adHelper.Find(this.With.searchFilter, this.With.searchScope, tombStoneSearch, this.With.sizeLimit, this.With.expectedMatchCount, extendedSearchFilter);
            }
            else
            {
                if (adHelper.IsActiveDirectory)
                {
                    return adHelper.Find("&(sAMAccountType=805306368)", this.With.searchScope, tombStoneSearch, this.With.sizeLimit, this.With.expectedMatchCount, extendedSearchFilter);
                }
                else
                    return adHelper.Find("&(objectClass=person)", this.With.searchScope, tombStoneSearch, this.With.sizeLimit, this.With.expectedMatchCount, extendedSearchFilter);
            }
        }

        /// <summary>
        /// Note the Operation 'Create' only applies to the User object.
        /// </summary>
        protected void CreateOperation(ActiveDirectoryHelper adHelper, XElement operationXElement, Response.Operation operationResponse)
        {
            // Unlike the other operations, With.searchFilter here selects the container that will
            // hold the new user, not the user. Only an empty expectedMatchCount or "1" is
            // accepted, because the container search below is fixed at a limit of one result and
            // an expected count of "1".
            if (!string.IsNullOrEmpty(this.With.expectedMatchCount) && this.With.expectedMatchCount != "1")
                throw new Exception(String.Format("Invalid value for Argument provided (expectedMatchCount='{0}'). A user can only exist in exactly 1 OU and the only valid value for a create operation is therefor '1'.",this.With.expectedMatchCount));
            // On Active Directory the search is limited to organizational units. On other servers
            // that limit is added only when no searchFilter is given, so a custom filter there
            // must select the container by itself.
            string containerFilter = "";
            if (adHelper.IsActiveDirectory)
                containerFilter = "(objectCategory=OrganizationalUnit)(objectClass=OrganizationalUnit)";
            else if (string.IsNullOrWhiteSpace(this.With.searchFilter))
                containerFilter = "(objectClass=organizationalUnit)";
            // The size limit of 1 and the expected count of "1" are passed directly, ignoring
            // With.sizeLimit.
            SearchResultCollection searchResults = adHelper.Find(this.With.searchFilter, this.With.searchScope, false, 1, "1", containerFilter);
            // A non-null but empty collection skips the loop. It reports 0 found and leaves empty
            // SearchResult and OperationResult sections.
            if (searchResults != null)
            {
                operationResponse.RecordsFoundCount = searchResults.Count;
                operationResponse.SearchResult = new Response.SearchResult();
                operationResponse.OperationResult = new Response.OperationResult();
                for (Int32 i = 0; i < searchResults.Count; i++)
                {
                    DirectoryEntry entry = searchResults[i].GetDirectoryEntry();
                    operationResponse.SearchResult.DirectoryEntries.Add(
                         CreateDirectoryEntryResponse(operationResponse, i, searchResults[i], this.With.returnProperties, GetName(searchResults[i]), searchResults[i].Path, GetObjectCategory(searchResults[i])));
                    // Warnings left on the record after the container's SearchResult entry is
                    // built are saved and cleared, so the warnings from building the created
                    // user's entry can be told apart. For example, "W1" from the search and "W2"
                    // from creation end up as "SearchResult: W1 OperationResult: W2". With only
                    // "W2", the result is "OperationResult: W2".
                    string savedWarnings = string.Empty;
                    if (!string.IsNullOrEmpty(operationResponse.Warnings))
                    {
                        savedWarnings = operationResponse.Warnings;
                        operationResponse.Warnings = string.Empty;
                    }
                    List<ActiveDirectoryProperty> props = GetProperties(operationXElement);
                    // Looks for an existing child with the given name under the container, using
                    // CN on Active Directory and cn elsewhere. A non-null result means the user
                    // already exists.
                    DirectoryEntry uNode = adHelper.ChildExists(adHelper.IsActiveDirectory? "CN" : "cn", XElementHelper.Attribute(operationXElement, "name", true), entry);
                    string userFlags = XElementHelper.AttributeValueNull(operationXElement, "flags");
                    string removeFlags = XElementHelper.AttributeValueNull(operationXElement, "removeflags");
                    string password = XElementHelper.ElementValueNull(operationXElement, "password");
                    if (uNode == null)
                    {
                        // The object class is "user" on Active Directory and "person" elsewhere.
                        // Props are applied as part of creation.
                        using (DirectoryEntry uNodeNew = adHelper.Create(adHelper.IsActiveDirectory ? "CN" : "cn", XElementHelper.Attribute(operationXElement, "name", true), adHelper.IsActiveDirectory ? "user" : "person", props, entry))
                        {
                            // With the property cache off, later property writes go to the
                            // directory at once instead of waiting for CommitChanges.
                            uNodeNew.UsePropertyCache = false;
                            adHelper.SetPassword(password, uNodeNew);
                            if (adHelper.IsActiveDirectory)
                            {
                                // On Active Directory this runs even when both flag attributes are
                                // empty, whereas UpdateOperation calls it only when one is set.
                                adHelper.SetUserAccountControl(userFlags, removeFlags, uNodeNew, props);
                            }
                            Response.DirectoryEntry result = CreateDirectoryEntryResponse(operationResponse,i, uNodeNew, this.With.returnProperties);
                            string CreateUserOperationWarnings = string.Empty;
                            if (!string.IsNullOrEmpty(operationResponse.Warnings))
                            {
                                CreateUserOperationWarnings = operationResponse.Warnings;
                                operationResponse.Warnings = string.Empty;
                            }
                            operationResponse.OperationResult.DirectoryEntries.Add(result);
                            // Closed before the record's warnings are rebuilt. The using block
                            // then disposes it.
                            uNodeNew.Close();
                            if (!string.IsNullOrEmpty(savedWarnings))
                                operationResponse.Warnings = String.Format("SearchResult: {0} ", savedWarnings);
                            if (!string.IsNullOrEmpty(CreateUserOperationWarnings))
                                operationResponse.Warnings += String.Format("OperationResult: {0}", CreateUserOperationWarnings);
                        }
                    }
                    else
                    {
                        // The empty result section is removed before throwing, so the failed
                        // record does not report a created entry. The directory entries and the
                        // search results are disposed first.
                        operationResponse.OperationResult = null;
                        uNode.Dispose();
                        entry.Dispose();
                        searchResults.Dispose();
                        throw new InvalidOperationException(String.Format("Create user operation failed. User '{0}' already exists.", XElementHelper.Attribute(operationXElement, "name", true)));
                    }
                    // The container entry is released once the user has been created under it.
                    entry.Close();
                    entry.Dispose();
                }
                // This collection is not in a using block, so it is disposed explicitly. An
                // exception in the loop other than the one above skips this call.
                searchResults.Dispose();
            }
            else
                EvaluateExpectedMatchCount(operationResponse);
        }
    }
}
