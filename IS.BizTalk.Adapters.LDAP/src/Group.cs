/*
 * Runs a batch of Active Directory group operations described as XML child elements and records
 * each one's outcome on its own response record. Execute walks the children of Operations in
 * order, creates a record for each element and passes it to a handler chosen by the element's
 * name. Each handler searches with the filter, scope, size limit and expected match count held in
 * With (Create searches for OUs, the rest for groups). It stores every match in SearchResult,
 * makes its change, and stores the changed entries in OperationResult. A search with no matches
 * goes to EvaluateExpectedMatchCount instead. Any exception marks the current record failed and is
 * rethrown, which ends the batch so later elements never run.
 */
namespace IS.BizTalk.Adapters.LDAP
    {
    using System.Xml.Linq;
    using IS.BizTalk.Adapters.LDAP.Response;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Primer.Common.ActiveDirectory;
    using System.DirectoryServices;
    using System.Linq;
    using System.Diagnostics;
    using DirectoryEntry = System.DirectoryServices.DirectoryEntry;
    using SearchResult = IS.BizTalk.Adapters.LDAP.Response.SearchResult;
    using DirectoryEntries = IS.BizTalk.Adapters.LDAP.Response.DirectoryEntries;

    /// <summary>
    /// Batch runner for groups, built on LDAPHelper, whose response-building helpers and
    /// ConnectionInfo it uses throughout. The caller sets With and Operations before calling
    /// Execute, and every operation handler reads With.
    /// </summary>
    public class Group : LDAPHelper
        {
        #region Class Variables

        /// <summary>
        /// Search and output settings shared by all operations in the batch: filter, scope, size
        /// limit, expected match count, CN and the properties to return in each response entry.
        /// </summary>
        With _with;
        /// <summary>
        /// Container element whose children are the operations. Each child's name selects the
        /// handler, and the child's attributes carry that operation's parameters.
        /// </summary>
        XElement _operations;

        #endregion Class Variables

        #region Class Properties

        public With With
            {
            get { return _with; }
            set { _with = value; }
            }
        /// <summary>
        /// When this is null, Execute returns at once without creating any record.
        /// </summary>
        public XElement Operations
            {
            get { return _operations; }
            set { _operations = value; }
            }
        #endregion Class Properties

        #region Class Methods

        /// <summary>
        /// Runs the operations in document order against adHelper; entity is passed only to
        /// CreateOperationRecord. Example: with children Select, Update and Delete, the records are
        /// numbered 0, 1 and 2. If Update throws, its record is marked failed and its duration is
        /// still logged, but Delete is never created or attempted.
        /// </summary>
        public void Execute(Entity entity, ActiveDirectoryHelper adHelper)
            {
            if (Operations != null)
                {
                // Incremented only after a handler returns. Because any failure rethrows and ends
                // the loop, every record created in one run still gets a distinct, consecutive id
                // starting at zero.
                int operationRecordId = 0;
                foreach (XElement operationXElement in Operations.Elements())
                    {

                    Operation operationResponse = CreateOperationRecord(entity, operationRecordId, operationXElement);

                    // Started after the record is created, so the timing covers only the handler.
                    // The finally block stops it on both success and failure.
                    Stopwatch operationStopWatch = Stopwatch.StartNew();
                    try
                        {
                        // XName.ToString puts the namespace in braces before the local name, so an
                        // operation element in a namespace matches no case and falls to default.
                        switch (operationXElement.Name.ToString())
                            {
                            case "Select":                  // return the group properties for matching filter
                                SelectOperation(adHelper, operationXElement, operationResponse);
                                break;
                            case "Create":                  // create the group within the OU as indicated by the attributes submitted and parameters submitted.
                                CreateOperation(adHelper, operationXElement, operationResponse);
                                break;
                            case "Update":
                                UpdateOperation(adHelper, operationXElement, operationResponse);
                                break;
                            case "Delete":
                                DeleteOperation(adHelper, operationXElement, operationResponse);
                                break;
                            case "Rename":
                                RenameOperation(adHelper, operationXElement, operationResponse);
                                break;
                            case "MoveTo":
                                MoveToOperation(adHelper, operationXElement, operationResponse);
                                break;
                            // Add and Remove share one handler; the last argument chooses whether
                            // the listed members are added to or removed from each matched group.
                            case "Add":
                                AddOrRemoveMemberOperation(adHelper, operationXElement, operationResponse, true);
                                break;
                            case "Remove":
                                AddOrRemoveMemberOperation(adHelper, operationXElement, operationResponse, false);
                                break;
                            case "SelectMembers":
                                SelectMembersOperation(adHelper, operationXElement, operationResponse);
                                break;
                            // An unknown name is marked failed and thrown here. The catch below
                            // then records the message and rethrows, so an unrecognized element
                            // stops the whole batch.
                            default:
                                operationResponse.ReturnStatus = ReturnStatusEnum.Failed;
                                throw new NotImplementedException(string.Format("Batch Operation failed. Invalid operation for Batch provided. Operation '{0}' is not recognized and cannot be executed.", operationXElement.Name));
                            }
                        operationRecordId++;
                        }
                    catch (Exception ex)
                        {
                        // An OperationResult a handler created but left empty before throwing is
                        // dropped, so the failed record carries no empty list. A partly filled one
                        // is kept to show what was changed before the failure.
                        if (operationResponse.OperationResult != null && operationResponse.OperationResult.DirectoryEntries.Entries.Count == 0) operationResponse.OperationResult = null;
                        operationResponse.ExceptionMessage = ex.Message;
                        // The message is stripped from the full exception text so the extended
                        // field carries only the type and stack trace.
                        operationResponse.ExceptionMessageExtended += ex.ToString().Replace(ex.Message, "");
                        operationResponse.ReturnStatus = ReturnStatusEnum.Failed;
                        // A bare throw keeps the original stack trace for the caller and leaves
                        // the loop, so no later operation runs.
                        throw;
                        }
                    finally
                        {
                        operationStopWatch.Stop();
                        // Set in the finally block, so failed operations also report how long they
                        // ran before throwing.
                        operationResponse.ExecutionDuration = operationStopWatch.ElapsedMilliseconds;
                        Trace.WriteLine(string.Format("Operation took '{0}' milliseconds.", operationResponse.ExecutionDuration));
                        }
                    }
                }
            }

        /// <summary>
        /// Called when a group search found no results. If the attribute expectedMatchCount has a value, the operation is marked as failed
        /// and an exception is thrown to produce a NACK. The NACK tells the receiver that something didn't go as expected.
        /// </summary>
        /// <param name="operationResponse"></param>
        protected void EvaluateExpectedMatchCount(Operation operationResponse)
            {
            operationResponse.RecordsFoundCount = 0;
            // A null or empty expectedMatchCount means no match was required, so the operation
            // ends quietly with zero found and no result lists. The count is reset before this
            // check, so the record shows zero in both cases.
            if (!string.IsNullOrEmpty(With.expectedMatchCount))
                {
                operationResponse.ReturnStatus = ReturnStatusEnum.Failed;
                throw new InvalidOperationException(string.Format("Group operations failed and data was requested. expectedMatchCount={0}. CN Part is '{1}' and must NOT be provided for Create operations since a group should be created in group (OU). Remove CN part and retry operation if create operations were part of this batch.", With.expectedMatchCount, With.CN)); 
                }
            }

        /// <summary>
        /// Read-only. Each matched group becomes one SearchResult entry, numbered by its position
        /// in the search results and filled with the properties named in With.returnProperties.
        /// OperationResult is left unset.
        /// </summary>
        private void SelectOperation(ActiveDirectoryHelper adHelper, XElement operationXElement, Operation operationResponse)
            {
            // Every handler except Create opens with this same group search. The using block
            // disposes the collection when the handler finishes, so entries must be read from it
            // before then.
            using (SearchResultCollection sr = adHelper.FindGroups(With.searchFilter, With.searchScope, false, With.sizeLimit, With.expectedMatchCount, string.Empty))
                {
                // A null collection and an empty one are handled alike: both go to
                // EvaluateExpectedMatchCount.
                if (sr != null && sr.Count > 0)
                    {
                    operationResponse.RecordsFoundCount = sr.Count;
                    operationResponse.SearchResult = new SearchResult();
                    for (int i = 0; i < sr.Count; i++)
                        {
                        operationResponse.SearchResult.DirectoryEntries.Add(CreateDirectoryEntryResponse(operationResponse, i, sr[i] , With.returnProperties
                                                                                                                                    , GetName(sr[i])
                                                                                                                                    , sr[i].Path, GetObjectCategory(sr[i]))
                                                                                           );
                        }
                    }
                else // evaluate operatio against expectedMatchCount attribute
                    {
                    EvaluateExpectedMatchCount(operationResponse);
                    }
                }
            }

        /// <summary>
        /// Applies one membership change for each pair of matched group and listed member. Example:
        /// a filter matching 2 groups and an element listing 3 Member entries gives 6
        /// AddOrRemoveUserFromGroup calls, 2 SearchResult entries and 3 OperationResult entries,
        /// because members are recorded once rather than once per group.
        /// </summary>
        private void AddOrRemoveMemberOperation(ActiveDirectoryHelper adHelper, XElement operationXElement, Operation operationResponse
                                               , bool add)
            {
            using (SearchResultCollection sr = adHelper.FindGroups(With.searchFilter, With.searchScope, false, With.sizeLimit, With.expectedMatchCount, string.Empty ))
                {
                if (sr != null && sr.Count > 0)
                    {
                    operationResponse.RecordsFoundCount = sr.Count;
                    operationResponse.SearchResult = new SearchResult();
                    operationResponse.OperationResult = new OperationResult();
                    List<DirectoryEntry> deList = null;
                    
                    // A MissingMemberException is not rethrown here. The record is marked failed
                    // and deList stays null, so the loop below still records every matched group
                    // but changes no membership, and the failure is raised after the loop.
                    try
                        {
                        deList = SelectMembers(operationXElement, "Member", adHelper);
                        }
                    catch (System.MissingMemberException ex)
                        {
                        operationResponse.ReturnStatus = ReturnStatusEnum.Failed;
                        operationResponse.ExceptionMessage = ex.Message;
                        operationResponse.ExceptionMessageExtended = ex.ToString();
                        }

                    for (int i = 0; i < sr.Count; i++)
                        {
                        // Opened for each matched group and disposed once its members are
                        // processed, so the entry is only valid inside this block.
                        using (DirectoryEntry filteredGroup = sr[i].GetDirectoryEntry())
                            {
                            operationResponse.SearchResult.DirectoryEntries.Add(CreateDirectoryEntryResponse(operationResponse, i, sr[i], With.returnProperties
                                                                                                                                        , GetName(sr[i])
                                                                                                                                        , sr[i].Path, GetObjectCategory(sr[i]))
                                                                                            );

                            // add or remove users from group
                            if (deList != null && deList.Count > 0) 
                                {
                                foreach (DirectoryEntry de in deList) 
                                    {
                                    adHelper.AddOrRemoveUserFromGroup(de, filteredGroup, add); 
                                    } // foreach DirectoryEntry de in deList 
                                } // add or remove users from group 

                            } // using DirectoryEntry filteredGroup

                        }

                    // ground all requested Records to the Operation Result table
                    if (deList != null && deList.Count > 0)
                        {
                        // Ids for the OperationResult list start again at zero and do not depend
                        // on the group index i.
                        int deRecordId = 0;
                        foreach (DirectoryEntry de in deList)
                            {
                            Response.DirectoryEntry selectedRecord = CreateDirectoryEntryResponse(operationResponse, deRecordId, de, With.returnProperties);
                            operationResponse.OperationResult.DirectoryEntries.Add(selectedRecord);
                            deRecordId++;
                            }
                        }
                    // Cleared when no members were recorded, which includes the
                    // MissingMemberException path where deList stayed null.
                    if (operationResponse.OperationResult.DirectoryEntries.Entries.Count == 0) operationResponse.OperationResult = null;
                    // Raises the deferred failure after the group entries are stored. Execute's
                    // catch keeps SearchResult, sets ExceptionMessage to the same text, and
                    // appends this exception's type and stack trace to the extended text that
                    // already holds the first exception.
                    if (operationResponse.ReturnStatus == ReturnStatusEnum.Failed) throw new OperationCanceledException(operationResponse.ExceptionMessage);
                    }
                else // evaluate operatio against expectedMatchCount attribute
                    {
                    EvaluateExpectedMatchCount(operationResponse);
                    }
                }
            }

        /// <summary>
        /// Moves every matched group under one destination and records each group twice: as found
        /// in SearchResult and as read at its new location in OperationResult.
        /// </summary>
        private void MoveToOperation(ActiveDirectoryHelper adHelper, XElement operationXElement, Operation operationResponse)
            {
            using (SearchResultCollection sr = adHelper.FindGroups(With.searchFilter, With.searchScope, false, With.sizeLimit, With.expectedMatchCount, string.Empty))
                {
                if (sr != null && sr.Count > 0)
                    {
                    operationResponse.RecordsFoundCount = sr.Count;
                    operationResponse.SearchResult = new SearchResult();
                    operationResponse.OperationResult = new OperationResult();
                    for (int i = 0; i < sr.Count; i++)
                        {
                        using (DirectoryEntry de = sr[i].GetDirectoryEntry())
                            {
                            operationResponse.SearchResult.DirectoryEntries.Add(CreateDirectoryEntryResponse(operationResponse, i, sr[i], With.returnProperties
                                                                                                                                        , GetName(sr[i])
                                                                                                                                        , sr[i].Path, GetObjectCategory(sr[i]))
                                                                                            );
                            // The destination distinguished name is rebuilt for each matched group
                            // from the same CN, OU and DC attributes, so all matches go to the
                            // same place. CN and OU are read through AttributeValueNull, DC
                            // through Attribute.
                            using (DirectoryEntry newLocation = new DirectoryEntry(adHelper.GetDistinguishedName(XElementHelper.AttributeValueNull(operationXElement, "CN")
                                                                                               , XElementHelper.AttributeValueNull(operationXElement, "OU")
                                                                                               , XElementHelper.Attribute(operationXElement, "DC", true))))
                                {
                                // The group's relative name is read off its path before the move,
                                // which needs no connection to the search result's entry.
                                string groupName = GetRelativeName(de.Path);
                                adHelper.Move(de, newLocation);
                                // The group is read again at its new location, so the recorded
                                // result holds the moved group's properties there.
                                using (DirectoryEntry movedGroup = newLocation.Children.Find(groupName))
                                    {
                                    // Uses index i, so each moved group's record id equals the id
                                    // of its SearchResult entry.
                                    operationResponse.OperationResult.DirectoryEntries.Add(CreateDirectoryEntryResponse(operationResponse, i, movedGroup, With.returnProperties));
                                    }
                                }
                            de.Close();
                            }
                        }
                    sr.Dispose();
                    // Dropped only when no moved group was recorded.
                    if (operationResponse.OperationResult.DirectoryEntries.Entries.Count == 0) operationResponse.OperationResult = null;
                    } 
                else
                    {
                    EvaluateExpectedMatchCount(operationResponse);
                    }
                }
            }

        /// <summary>
        /// Renames every matched group to CN plus the name attribute. When several groups match,
        /// each gets the same new name within its own container.
        /// </summary>
        private void RenameOperation(ActiveDirectoryHelper adHelper, XElement operationXElement, Operation operationResponse)
            {

            using (SearchResultCollection sr = adHelper.FindGroups( With.searchFilter
                                                                 , With.searchScope
                                                                 , false
                                                                 , With.sizeLimit
                                                                 , With.expectedMatchCount
                                                                 , string.Empty 
                                                                 ))  
                {
                if (sr != null && sr.Count > 0)
                    {
                    operationResponse.RecordsFoundCount = sr.Count;
                    operationResponse.SearchResult = new SearchResult();
                    operationResponse.OperationResult = new OperationResult();
                    for (int i = 0; i < sr.Count; i++)
                        {
                        using (DirectoryEntry de = sr[i].GetDirectoryEntry())
                            {
                            operationResponse.SearchResult.DirectoryEntries.Add(CreateDirectoryEntryResponse(operationResponse, i, sr[i], With.returnProperties
                                                                                                                                        , GetName(sr[i])
                                                                                                                                        , sr[i].Path, GetObjectCategory(sr[i]))
                                                                                            );

                            // The CN prefix is always added here, so the name attribute holds only
                            // the value. For example, name set to Sales gives the new relative
                            // name CN=Sales.
                            de.Rename(string.Format("{0}={1}", "CN", XElementHelper.Attribute(operationXElement, "name", true)));
                            // CommitChanges writes the rename, and RefreshCache then reloads the
                            // entry's properties. This makes the OperationResult entry show the
                            // renamed group rather than cached values from before the rename.
                            de.CommitChanges();
                            de.RefreshCache();
                            operationResponse.OperationResult.DirectoryEntries.Add( CreateDirectoryEntryResponse(operationResponse, i, de, With.returnProperties) );
                            de.Close();
                            }
                        }
                    if (operationResponse.OperationResult.DirectoryEntries.Entries.Count == 0) operationResponse.OperationResult = null;
                    }
                else // evaluate operatio against expectedMatchCount attribute
                    {
                    EvaluateExpectedMatchCount(operationResponse);
                    }
                }
            }

        /// <summary>
        /// Deletes every matched group and records each one in both SearchResult and
        /// OperationResult.
        /// </summary>
        private void DeleteOperation(ActiveDirectoryHelper adHelper, XElement operationXElement, Operation operationResponse)
            {
            using (SearchResultCollection sr = adHelper.FindGroups( With.searchFilter
                                                                 , With.searchScope
                                                                 , false
                                                                 , With.sizeLimit
                                                                 , With.expectedMatchCount
                                                                 , string.Empty 
                                                                 ))
                {
                if (sr != null && sr.Count > 0)
                    {
                    operationResponse.RecordsFoundCount = sr.Count;
                    operationResponse.SearchResult = new SearchResult();
                    operationResponse.OperationResult = new OperationResult();
                    for (int i = 0; i < sr.Count; i++)
                        {
                        
                        using (DirectoryEntry de = sr[i].GetDirectoryEntry())
                            {
                            // Built from the search result before the delete and then reused for
                            // both lists, so the recorded properties are those the group had
                            // before it was removed.
                            Response.DirectoryEntry searchResponse = CreateDirectoryEntryResponse(operationResponse, i, sr[i], With.returnProperties 
                                                                                                                , GetName(sr[i])
                                                                                                                , sr[i].Path
                                                                                                                , GetObjectCategory(sr[i]));
                            operationResponse.SearchResult.DirectoryEntries.Add(searchResponse);
                            adHelper.Delete(de);
                            operationResponse.OperationResult.DirectoryEntries.Add(searchResponse);
                            de.Close();
                            }
                        }
                    if (operationResponse.OperationResult.DirectoryEntries.Entries.Count == 0) operationResponse.OperationResult = null;
                    // The using block also disposes this collection when the method leaves it.
                    sr.Dispose();
                    }
                else
                    {
                    EvaluateExpectedMatchCount(operationResponse);
                    }
                }
            }

        /// <summary>
        /// Applies the properties from the operation element to every matching group.
        /// </summary>
        private void UpdateOperation(ActiveDirectoryHelper adHelper, XElement operationXElement, Operation operationResponse)
            {
            using (SearchResultCollection sr = adHelper.FindGroups( With.searchFilter
                                                                 , With.searchScope
                                                                 , false
                                                                 , With.sizeLimit
                                                                 , With.expectedMatchCount
                                                                 , string.Empty 
                                                                 ))
                {
                // Each matched group receives the same property changes, so a broad filter updates
                // every group it matches.
                if (sr != null && sr.Count > 0)
                    {
                    operationResponse.RecordsFoundCount = sr.Count;
                    operationResponse.SearchResult = new SearchResult();
                    operationResponse.OperationResult = new OperationResult();
                    for (int i = 0; i < sr.Count; i++)
                        {
                        using (DirectoryEntry de = sr[i].GetDirectoryEntry())
                            {
                            operationResponse.SearchResult.DirectoryEntries.Add(CreateDirectoryEntryResponse(operationResponse, i, sr[i], With.returnProperties
                                                                                                                                        , GetName(sr[i])
                                                                                                                                        , sr[i].Path, GetObjectCategory(sr[i]))
                                                                                            );
                            // The property list is built again from operationXElement for each
                            // matched group, so each Update call gets its own list from the same
                            // attributes.
                            List<ActiveDirectoryProperty> props = GetProperties(operationXElement);
                            adHelper.Update(de, props);
                            // Reloads the properties after the update so the OperationResult entry
                            // shows the written values, while the SearchResult entry built above
                            // keeps the values from before the change.
                            de.RefreshCache();
                            operationResponse.OperationResult.DirectoryEntries.Add(CreateDirectoryEntryResponse(operationResponse, i, de, With.returnProperties));
                            de.Close();
                            }
                        }
                    if (operationResponse.OperationResult.DirectoryEntries.Entries.Count == 0) operationResponse.OperationResult = null;
                    } 
                else
                    {
                    EvaluateExpectedMatchCount(operationResponse);
                    }
                }
            }

        /// <summary>
        /// Unlike the other handlers, this one searches for OUs: the filter selects containers, and
        /// a group named by the name attribute is created or updated inside each one. Example: a
        /// filter matching 2 OUs produces two groups with the same CN, one in each OU.
        /// </summary>
        private void CreateOperation(ActiveDirectoryHelper adHelper, XElement operationXElement, Operation operationResponse)
            {
            using (SearchResultCollection sr = adHelper.FindOUs(With.searchFilter, With.searchScope, false, With.sizeLimit, With.expectedMatchCount, string.Empty))
                {
                if (sr != null && sr.Count > 0)
                    {
                    List<ActiveDirectoryProperty> props = GetProperties(operationXElement);
                    operationResponse.RecordsFoundCount = sr.Count;
                    operationResponse.SearchResult = new SearchResult();
                    operationResponse.OperationResult = new OperationResult();
                    for (int i = 0; i < sr.Count; i++)
                        {
                        using (DirectoryEntry de = sr[i].GetDirectoryEntry())
                            {
                            operationResponse.SearchResult.DirectoryEntries.Add(CreateDirectoryEntryResponse(operationResponse, i, sr[i], With.returnProperties
                                                                                                                                        , GetName(sr[i])
                                                                                                                                        , sr[i].Path, GetObjectCategory(sr[i]))
                                                                                            );

                            // Looks for an existing child CN with the given name in this OU before
                            // creating one, so running the same batch again finds the group
                            // instead of creating a second one.
                            DirectoryEntry operationGroup = adHelper.ChildExists("CN", XElementHelper.Attribute(operationXElement, "name", true), de);
                            if (operationGroup != null)
                                {
                                // When allowUpdateIfExists reads true, the existing group receives
                                // the same property list a new group would. Otherwise the found
                                // entry is disposed by the using as the exception leaves it, and
                                // the message reads operationGroup.Name before that happens.
                                if (XElementHelper.AttributeValueNull(operationXElement, "allowUpdateIfExists", false))
                                    {
                                    adHelper.Update(operationGroup, props);
                                    }
                                else
                                    using (operationGroup)
                                        throw new InvalidOperationException(string.Format("Create operation failed. Group '{0}' already exists and update was not allowed by parameter 'allowUpdateIfExists' since it's value is false.", operationGroup.Name));
                                }
                            else
                                {
                                // Created under de with the same CN value checked above and the
                                // property list read from the element.
                                operationGroup = adHelper.Create("CN", XElementHelper.Attribute(operationXElement, "name", true), "group", props, de);
                                }
                            // Record ids come from the current count of OperationResult entries.
                            // One entry is added per OU, so the ids run 0, 1, 2 in the order the
                            // OUs were found.
                            Response.DirectoryEntry directoryEntryResponse = CreateDirectoryEntryResponse(operationResponse, operationResponse.OperationResult.DirectoryEntries.Entries.Count, operationGroup, With.returnProperties);
                            operationResponse.OperationResult.DirectoryEntries.Add(directoryEntryResponse);
                            // Disposed here whether the group was found or newly created; only the
                            // response entry built from it is kept.
                            operationGroup.Dispose();
                            de.Close();

                            }
                        }

                    if (operationResponse.OperationResult.DirectoryEntries.Entries.Count == 0) operationResponse.OperationResult = null;
                    }
                else
                    {
                    EvaluateExpectedMatchCount(operationResponse);
                    }
                }
            }

        /// <summary>
        /// Records each matched group in SearchResult and fills that entry's Records with one entry
        /// per member. No OperationResult is produced.
        /// </summary>
        private void SelectMembersOperation(ActiveDirectoryHelper adHelper, XElement operationXElement, Operation operationResponse)
            {
            using (SearchResultCollection sr = adHelper.FindGroups( With.searchFilter
                                           , With.searchScope
                                           , false
                                           , With.sizeLimit
                                           , With.expectedMatchCount
                                           , string.Empty 
                                           ))
                {
                if (sr != null && sr.Count > 0)
                    {
                    operationResponse.RecordsFoundCount = sr.Count;
                    operationResponse.SearchResult = new SearchResult();
                    for (int i = 0; i < sr.Count; i++)
                        {
                        Response.DirectoryEntry de = CreateDirectoryEntryResponse(operationResponse, i, sr[i], With.returnProperties 
                                                                                                    , GetName(sr[i])
                                                                                                    , sr[i].Path, GetObjectCategory(sr[i]));
                        operationResponse.SearchResult.DirectoryEntries.Add(de);
                        // Members are attached to the group's own response entry, so each group's
                        // member list stays nested under it.
                        GetUsers(sr[i], operationResponse, de, With.returnProperties);
                        }
                    }
                else // evaluate operatio against expectedMatchCount attribute
                    {
                    EvaluateExpectedMatchCount(operationResponse);
                    }
                }
            }

        /// <summary>
        /// Looks up every value of the group's member property with a new helper built on
        /// ConnectionInfo. For each member, the helper's dcPart is pointed at the member's name and
        /// only that object is searched, at Base scope with a size limit of 1. A group without a
        /// member property leaves Records unset. The first result is read without a count check.
        /// </summary>
        void GetUsers(System.DirectoryServices.SearchResult group, Operation operationResponse, Response.DirectoryEntry groupDirectoryEntryResponse, string returnProperties)
            {
            if (group != null && group.Properties.Contains("member"))
                {
                groupDirectoryEntryResponse.Records = new DirectoryEntries();
                // dcPart is overwritten for every member, so the lookup uses a helper local to
                // this call rather than the one given to Execute.
                ActiveDirectoryHelper adHelper = new ActiveDirectoryHelper(ConnectionInfo);
                for (int i = 0; i < group.Properties["member"].Count; i++)
                    {
                    // Formatting with {0} turns the member value into its string form, the
                    // member's distinguished name, which then serves as the search base.
                    adHelper.dcPart = string.Format("{0}", group.Properties["member"][i]);

                    // filter can't be the distinguished name because LDAP returns an empty set. Then Account Name is the choice.
                    using (SearchResultCollection sr = adHelper.Find(string.Empty, SearchScope.Base, false, 1, "1", ""))
                        {
                        // Records entries are numbered by the member's position i in the member
                        // list and filled with the properties in With.returnProperties.
                        groupDirectoryEntryResponse.Records.Add(CreateDirectoryEntryResponse(operationResponse, i, sr[0], With.returnProperties
                                                                                                                           , GetName(sr[0])
                                                                                                                           , sr[0].Path, GetObjectCategory(sr[0])));
                        }
                    }
                }
            }

        #endregion Class Methods
        }
    }
