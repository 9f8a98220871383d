/*
 * Runs a series of Active Directory forest queries named by XML elements and records each one's
 * outcome in a response entity. Execute walks the child elements of Operations in order. For each
 * one it appends an Operation response, then picks a private handler by element name. The handler
 * gets the forest's domains from the helper and fills SearchResult with DirectoryEntry records of
 * name/value Property pairs. Timing is recorded for every operation that starts. A failure marks
 * that response Failed and is rethrown, which ends the loop.
 */
using IS.BizTalk.Adapters.LDAP.Response;
using Primer.Common.ActiveDirectory;
using System;
using System.DirectoryServices.ActiveDirectory;
using System.Xml.Linq;

namespace IS.BizTalk.Adapters.LDAP
{
    public class AD : LDAPHelper
    {
        /// <summary>
        /// Only each child element's name selects the work; attributes and content are not read.
        /// When null, Execute adds nothing to the entity.
        /// </summary>
        public XElement Operations { get; set; }

        /// <summary>
        /// entity.Operations must already exist. Responses are appended in element order, and each
        /// one's index is its position among the children of Operations.
        /// </summary>
        public void Execute(IS.BizTalk.Adapters.LDAP.Response.Entity  entity, ActiveDirectoryHelper adHelper)
        {
            if (Operations != null)
            {
                Int32 index = 0;
                foreach (var operation in Operations.Elements())
                {
                    Operation operationResponse = new Operation();
                    operationResponse.index = index;
                    // The response is attached before the work runs, so a failing operation still
                    // leaves its entry, with failure details, in the entity.
                    entity.Operations.Add(operationResponse);

                    System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                    try
                    {
                        operationResponse.Name = operation.Name.ToString();
                        // The handlers report through SearchResult and RecordsFoundCount rather
                        // than OperationResult.
                        operationResponse.OperationResult = null;

                        // XName.ToString includes any namespace in braces, so a namespaced element
                        // such as "{urn:x}GetDomainsInForest" falls to the default case. Matching
                        // is case-sensitive.
                        switch (operation.Name.ToString())
                        {
                            case "GetDomainsInForest":
                                this.GetAllDomainsInForest(adHelper, operationResponse);
                                // Success is set only after the handler returns without throwing.
                                operationResponse.ReturnStatus = Response.ReturnStatusEnum.Success;
                                break;

                            case "GetDomainControllers":
                                this.GetAllDomainControllers(adHelper, operationResponse);
                                operationResponse.ReturnStatus = Response.ReturnStatusEnum.Success;
                                break;

                            case "GetGlobalCatalogServers":
                                this.GetGlobalCatalogServers(adHelper, operationResponse);
                                operationResponse.ReturnStatus = Response.ReturnStatusEnum.Success;
                                break;

                            default:
                                operationResponse.ReturnStatus = Response.ReturnStatusEnum.Failed;
                                // This exception passes through the catch below, which records it
                                // and rethrows, so an unknown name stops the whole batch.
                                throw new System.NotImplementedException(string.Format("AD Batch operation failed. Invalid operation provided. Operation '{0}' is not recognized and cannot be executed.", operation.Name));
                        }

                    }
                    catch (Exception e)
                    {
                        operationResponse.ReturnStatus = Response.ReturnStatusEnum.Failed;
                        operationResponse.ExceptionMessage = e.Message;
                        // Removing the message text leaves only the type name and stack trace; the
                        // += appends to any text already on this response.
                        operationResponse.ExceptionMessageExtended += e.ToString().Replace(e.Message, "");
                        // Rethrowing leaves the loop, so later elements get no response entries
                        // and the caller receives the exception.
                        throw;
                    }
                    finally
                    {
                        // This runs on both success and failure, so a failed operation still
                        // reports its elapsed milliseconds.
                        sw.Stop();
                        operationResponse.ExecutionDuration = sw.ElapsedMilliseconds;
                        index++;
                        System.Diagnostics.Trace.WriteLine(string.Format("Operation took '{0}' milliseconds.", operationResponse.ExecutionDuration));
                    }

                }
            }
        }

        /// <summary>
        /// Builds one "Domain" entry per domain, holding its name, functional mode and the names of
        /// three operations-master role holders.
        /// </summary>
        private void GetAllDomainsInForest(ActiveDirectoryHelper adHelper, Operation operationResponse)
        {
            var domainsInForest = adHelper.DomainsInForest();
            Int32 index = 0;

            if (domainsInForest != null)
            {
                operationResponse.SearchResult = new SearchResult();
            }

            foreach (Domain domain in domainsInForest)
            {
                // This is set inside the loop, so an empty domain list leaves RecordsFoundCount
                // unchanged.
                operationResponse.RecordsFoundCount = domainsInForest.Count;
                DirectoryEntry de = new DirectoryEntry();
                operationResponse.SearchResult.DirectoryEntries.Add(de);

                de.Name = "Domain";
                de.index = index;
                de.Properties.Add(new Property { name = "Name", value = domain.Name });
                // Enum.GetName stores the DomainMode member name rather than its number.
                de.Properties.Add(new Property { name = "DomainMode", value = System.Enum.GetName(typeof(System.DirectoryServices.ActiveDirectory.DomainMode), domain.DomainMode) });
                // Each role owner is a DomainController object, disposed as soon as its name has
                // been read.
                using (DomainController roleOwner = domain.InfrastructureRoleOwner)
                    de.Properties.Add(new Property { name = "InfrastructureRoleOwner", value = roleOwner.Name });
                using (DomainController roleOwner = domain.PdcRoleOwner)
                    de.Properties.Add(new Property { name = "PdcRoleOwner", value = roleOwner.Name });
                using (DomainController roleOwner = domain.RidRoleOwner)
                    de.Properties.Add(new Property { name = "RidRoleOwner", value = roleOwner.Name });

                index++;

                // The domain is disposed once its entry is complete, since it is not used
                // afterwards.
                domain.Dispose();
            }
        }

        /// <summary>
        /// Lists every global catalog in the forest once. Any failure is wrapped in a new Exception
        /// that carries this method's message, with the original kept as the inner exception.
        /// </summary>
        private void GetGlobalCatalogServers(ActiveDirectoryHelper adHelper, Operation operationResponse)
        {
            try
            {
                var domainsInForest = adHelper.DomainsInForest();
                Int32 index = 0;

                if (domainsInForest != null)
                {
                    operationResponse.SearchResult = new SearchResult();
                }

                Boolean catalogsListed = false;
                foreach (Domain domain in domainsInForest)
                {

                    // Every domain reports the same forest, so the forest-wide global catalogs
                    // are listed through the first domain only; the others are just disposed.
                    if (catalogsListed)
                    {
                        domain.Dispose();
                        continue;
                    }
                    catalogsListed = true;
                    foreach (GlobalCatalog gcs in domain.Forest.GlobalCatalogs)
                    {
                        DirectoryEntry de = new DirectoryEntry();
                        operationResponse.SearchResult.DirectoryEntries.Add(de);

                        de.Name = gcs.Name;
                        // Here Name holds the server name and SchemaClassName marks the record
                        // type. The other handlers instead put a fixed label in Name.
                        de.SchemaClassName = "GlobalCatalogServer";
                        de.index = index;
                        de.Properties.Add(new Property { name = "CurrentTime", value = gcs.CurrentTime.ToString() });
                        de.Properties.Add(new Property { name = "Domain", value = gcs.Domain.ToString() });
                        de.Properties.Add(new Property { name = "ForestName", value = gcs.Forest.Name.ToString() });
                        de.Properties.Add(new Property { name = "HighestCommittedUsn", value = gcs.HighestCommittedUsn.ToString() });
                        de.Properties.Add(new Property { name = "IPAddress", value = gcs.IPAddress.ToString() });
                        de.Properties.Add(new Property { name = "OSVersion", value = gcs.OSVersion.ToString() });
                        de.Properties.Add(new Property { name = "SiteName", value = gcs.SiteName.ToString() });

                        index++;

                        // Each catalog is disposed after its properties have been copied into
                        // strings.
                        gcs.Dispose();
                    }

                    domain.Dispose();
                }
                // The count is the number of catalog entries listed.
                operationResponse.RecordsFoundCount = index;
            }
            catch (Exception ex)
            {
                // Execute records this wrapper's message, so the underlying cause appears only in
                // the extended text.
                throw new Exception("GetGlobalCatalogServers batch operation failed.", ex);
            }
        }


        /// <summary>
        /// Produces one entry per controller across all domains. Execute ignores the return value
        /// and relies on RecordsFoundCount instead.
        /// </summary>
        private int GetAllDomainControllers(ActiveDirectoryHelper adHelper, Operation operationResponse)
        {
            var domainsInForest = adHelper.DomainsInForest();
            Int32 index = 0;

            if (domainsInForest != null)
            {
                operationResponse.SearchResult = new SearchResult();
            }

            // Both counters run across all domains and are not reset per domain. For example,
            // domains with 2 and 3 controllers give entry indexes 0 to 4 and a count of 5.
            Int32 recordsFoundCount = 0;
            foreach (Domain domain in domainsInForest)
            {
                foreach (DomainController dc in domain.DomainControllers)
                {
                    recordsFoundCount++;
                    // Updated per controller, so if a later controller fails, the count still
                    // reflects the entries added so far.
                    operationResponse.RecordsFoundCount = recordsFoundCount;

                    DirectoryEntry de = new DirectoryEntry();
                    // The entry is added before its properties, so a failure below leaves a partly
                    // filled entry in the result.
                    operationResponse.SearchResult.DirectoryEntries.Add(de);

                    de.Name = "DomainController";
                    de.index = index;
                    try
                    {
                        de.Properties.Add(new Property { name = "Name", value = dc.Name });
                        de.Properties.Add(new Property { name = "IPAddress", value = dc.IPAddress.ToString() });
                        de.Properties.Add(new Property { name = "OSVersion", value = dc.OSVersion.ToString() });
                        de.Properties.Add(new Property { name = "CurrentTime", value = dc.CurrentTime.ToString() });
                        de.Properties.Add(new Property { name = "ForestName", value = dc.Forest.Name });
                        de.Properties.Add(new Property { name = "Domain", value = domain.Name });

                        //Roles
                        string roles = string.Empty;
                        // Roles are joined by commas as enum member names. A controller holding
                        // the PDC and RID roles yields "PdcRole,RidRole".
                        foreach (var role in dc.Roles)
                        {
                            if (roles.Length > 0)
                                roles += ",";
                            roles += System.Enum.GetName(typeof(System.DirectoryServices.ActiveDirectory.ActiveDirectoryRole), role);
                        }
                        // When the controller holds no roles, the Roles property is omitted rather
                        // than stored empty.
                        if (roles.Length > 0)
                            de.Properties.Add(new Property { name = "Roles", value = roles });

                        de.Properties.Add(new Property { name = "IsGlobalCatalog", value = dc.IsGlobalCatalog().ToString() });

                        if (dc.InboundConnections != null && dc.InboundConnections.Count > 0) {
                            // Connections become child records under this entry. Inbound and
                            // outbound connections share one Records collection, told apart by the
                            // record name passed here.
                            GetReplicationConnectionInfo(dc.InboundConnections, "InboundConnection", de);
                        }

                        if (dc.OutboundConnections != null && dc.OutboundConnections.Count > 0) {
                            GetReplicationConnectionInfo(dc.OutboundConnections, "OutboundConnections", de);
                        }

                        //Partitions
                        string dp = string.Empty;
                        foreach (var item in dc.Partitions)
                        {
                            if (dp.Length > 0)
                                dp += ",";
                            // Partition names are strings joined with commas in the same way as
                            // roles.
                            dp += item;
                        }
                        if (dp.Length > 0)
                            de.Properties.Add(new Property { name = "Partitions", value = dp });

                        de.Properties.Add(new Property { name = "HighestCommittedUsn", value = dc.HighestCommittedUsn.ToString() });

                        dc.Dispose();
                    }
                    catch (Exception e)
                    {
                        // These fields are set before rethrowing. Execute's catch then overwrites
                        // ExceptionMessage and appends the stripped trace to
                        // ExceptionMessageExtended, which already holds the full text.
                        operationResponse.Warnings += string.Format("Operation '{0}' failed.", "GetAllDomainControllers");
                        operationResponse.ExceptionMessage = e.Message;
                        operationResponse.ExceptionMessageExtended = e.ToString();
                        operationResponse.ReturnStatus = Response.ReturnStatusEnum.Failed;
                        throw;
                    }
                    index++;
                }
            }

            return recordsFoundCount;
        }


        /// <summary>
        /// Adds one child record per replication connection to record.Records, creating that
        /// collection on first use.
        /// </summary>
        private void GetReplicationConnectionInfo(System.DirectoryServices.ActiveDirectory.ReplicationConnectionCollection replicationConnectionCollection, string recordName, DirectoryEntry record) {
            foreach (System.DirectoryServices.ActiveDirectory.ReplicationConnection conn in replicationConnectionCollection)
            {
                DirectoryEntry connRecord = new DirectoryEntry();
                connRecord.Name = recordName;
                if (record.Records == null) {
                    record.Records = new DirectoryEntries();
                }
                // The index is the entry count before adding, so indexes continue across calls.
                // With 2 inbound and 1 outbound connection, the outbound record gets index 2.
                connRecord.index = record.Records.Entries.Count;
                record.Records.Add(connRecord);

                connRecord.Properties.Add(new Property { name = "name", value = conn.Name });
                connRecord.Properties.Add(new Property { name = "SourceServer", value = conn.SourceServer.ToString() });
                connRecord.Properties.Add(new Property { name = "DestinationServer", value = conn.DestinationServer.ToString() });
                connRecord.Properties.Add(new Property { name = "ChangeNotificationStatus", value = conn.ChangeNotificationStatus.ToString() });
                connRecord.Properties.Add(new Property { name = "DataCompressionEnabled", value = conn.DataCompressionEnabled.ToString() });
                connRecord.Properties.Add(new Property { name = "GeneratedByKcc", value = conn.GeneratedByKcc.ToString() });
                connRecord.Properties.Add(new Property { name = "ReciprocalReplicationEnabled", value = conn.ReciprocalReplicationEnabled.ToString() });
                connRecord.Properties.Add(new Property { name = "ReplicationScheduleOwnedByUser", value = conn.ReplicationScheduleOwnedByUser.ToString() });
                // Stores the ReplicationSpan member name rather than its number.
                connRecord.Properties.Add(new Property { name = "ReplicationSpan", value = System.Enum.GetName(typeof(System.DirectoryServices.ActiveDirectory.ReplicationSpan), conn.ReplicationSpan) });
                connRecord.Properties.Add(new Property { name = "TransportType", value = conn.TransportType.ToString() });

                // Each connection is disposed once its values have been copied into strings.
                conn.Dispose();
            };
        }
    }
}
