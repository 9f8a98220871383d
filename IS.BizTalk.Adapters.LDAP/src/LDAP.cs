/*
 * Runs LDAP adapter requests. Execute checks the license, parses the request XML into batches
 * through GetBatches, runs each batch's entity operations against one shared ActiveDirectoryHelper
 * inside a TransactionScope, and serializes the collected LDAPResponse with ObjectToXmlStream.
 * Transform applies an XSLT file to a result stream. XElementHelper holds the attribute-reading
 * extension methods that GetBatches uses: they return defaults for absent attributes and throw on
 * unparsable values or on missing required ones. The request stream is read from position zero and
 * must be seekable, because several steps rewind it.
 */
namespace IS.BizTalk.Adapters.LDAP
{
    using IS.BizTalk.Adapters.LDAP.Mgmt;
    using Primer.Common.ActiveDirectory;
    using Primer.Exceptions;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.DirectoryServices;
    using System.IO;
    using System.Linq;
    using System.Transactions;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using System.Xml.Xsl;

    /// <summary>
    /// Uses the ConnectionInfo inherited from LDAPHelper. GetBatches hands that same instance to
    /// every parsed entity, and Execute builds its ActiveDirectoryHelper from it.
    /// </summary>
    public class LDAP : LDAPHelper
    {
        /// <summary>
        /// Returns a new MemoryStream rewound to position zero, which the caller owns. The input
        /// stream is rewound before reading, but neither stream is disposed here.
        /// </summary>
        public Stream Transform(Stream xmlDataStream, string templatePath)
        {
            string errorMessage;

            // A missing stylesheet is thrown as an error. A null data stream below only traces and
            // returns null, so callers must handle a null result.
            if ( !File.Exists(templatePath) )
            {
                errorMessage = string.Format("Stylesheet generation failed, provided stylesheet '{0}' does not exist and/or is not available."
                    , templatePath);

                Trace.WriteLine(errorMessage);

                throw new Exception(errorMessage);
            }

            // Rewinds the data so the reader starts at the root even if the stream was just
            // written; a non-seekable stream throws here.
            if ( xmlDataStream != null )
                xmlDataStream.Position = 0;
            else
            {
                Trace.WriteLine("Transformation failed, no response data returned from LDAP query.");
                return null;
            }

            MemoryStream transformedMemoryStream = new MemoryStream();

            using ( XmlReader templateXmlReader = XmlReader.Create(templatePath) )
            using ( XmlReader xmlDataStreamReader = XmlReader.Create(xmlDataStream) )
            {
                XslCompiledTransform xslCompiledTransform = new XslCompiledTransform();
                XsltSettings settings = new XsltSettings();
                // Script blocks in the stylesheet are allowed to run, and the XmlUrlResolver lets
                // includes and imports resolve relative to the template's location.
                settings.EnableScript = true;
                xslCompiledTransform.Load(templateXmlReader, settings, new XmlUrlResolver());
                // The writer takes the stylesheet's own output settings, so encoding, method and
                // indentation come from the template. Disposing the writer flushes it and leaves
                // the memory stream open.
                using (XmlWriter writer = XmlWriter.Create(transformedMemoryStream, xslCompiledTransform.OutputSettings))
                    xslCompiledTransform.Transform(xmlDataStreamReader, writer);
            }
            
            if ( transformedMemoryStream != null )
                transformedMemoryStream.Position = 0;

            return transformedMemoryStream;
        }

        /// <summary>
        /// Returns the serialized response. It throws instead when the license is invalid, or when
        /// processing fails and the request did not set returnResponseMessageOnExceptions to true.
        /// </summary>
        public Stream Execute(
             string customerName
            ,string licenseKey
            ,Stream message
            )
        {
            // Measures the whole call. Its elapsed time is traced at each step and stored as the
            // summary's ExecutionDuration in the finally block.
            Stopwatch stopWatch = Stopwatch.StartNew();
        
            Trace.WriteLine(string.Format("serial keyverification start Stopwatch {0} ms", stopWatch.ElapsedMilliseconds));
            // Licensing runs before any parsing or directory access, so a bad key stops the call
            // before the message is read.
            SerialKey serialKey = Mgmt.SerialKeyVerification.VerifyKey(2
                ,customerName
                ,licenseKey);
            Trace.WriteLine(string.Format("serial keyverification ended Stopwatch {0} ms", stopWatch.ElapsedMilliseconds));
            string licenseMsg;

            // Trial keys are logged to the local Application event log on every call. An expired
            // trial is logged as an error; a valid one is logged as a warning with the expiry date
            // in local time.
            if ( serialKey.IsTrial )
            {
                if ( !serialKey.IsValid )
                {
                    licenseMsg = string.Format(
                         "Northwind Tools - LDAP Adapter: " +
                         "Provided license is a trial license " +
                         "licensed to customer '{0}' and has expired. " +
                         "Expiration date: '{1}'."
                        ,customerName
                        ,serialKey.ExpirationDate.ToLocalTime()
                        );

                    Primer.Common.Log.Log2LocalApplicationEventLog(
                         licenseMsg
                        ,EventLogEntryType.Error
                        );
                }
                else
                {
                    licenseMsg = string.Format(
                         "Northwind Tools - LDAP Adapter: " +
                         "Provided license is a trial license " +
                         "licensed to customer '{0}' and " +
                         "will expire '{1}'."
                        ,customerName
                        ,serialKey.ExpirationDate.ToLocalTime()
                        );

                    Primer.Common.Log.Log2LocalApplicationEventLog(
                         licenseMsg
                        ,EventLogEntryType.Warning
                        );
                }

                Trace.WriteLine(message);
            }

            // Any invalid key throws here, trial or not; an expired trial reaches this line after
            // its error log entry.
            if ( !serialKey.IsValid )
            {
                throw new InvalidDataException(string.Format(
                     "Northwind Tools - LDAP Adapter: " +
                     "Provided license information is invalid and the LDAP adapter is therefore no longer operational. " +
                     "Contact support@northwind.example to get a valid license key " +
                     "for customer '{0}'. Provided license key '{1}'."
                    ,customerName
                    ,licenseKey
                ));
            }

            Trace.WriteLine(string.Format("after key verification topwatch {0} ms", stopWatch.ElapsedMilliseconds));

            Response.LDAPResponse response = new Response.LDAPResponse();

            Trace.WriteLine(string.Format("new response Stopwatch {0} ms", stopWatch.ElapsedMilliseconds));

            // Only GetBatches assigns this flag, after loading the XML. If loading fails first,
            // such as on unreadable XML, the flag is still false and the exception is rethrown
            // instead of answered.
            bool returnResponseMessageOnExceptions = false;
            response.Batches.Summary.LicenseInformation = customerName;
            Trace.WriteLine(string.Format("License {0} ms", stopWatch.ElapsedMilliseconds));

            try
            {
                Guid batchesGuid = Guid.Empty;
                XElement passThruContent = null;
                Trace.WriteLine(string.Format("before getbatches {0} ms", stopWatch.ElapsedMilliseconds));
                // Parsing also yields the pass-through content and the batch set guid, which are
                // copied into the response unchanged.
                List<Batch> batches = GetBatches(message, out batchesGuid, out returnResponseMessageOnExceptions, out passThruContent);
                Trace.WriteLine(string.Format("after getbatches Stopwatch {0} ms", stopWatch.ElapsedMilliseconds));
                response.PassThruContent = passThruContent;
                response.Batches.guid = batchesGuid;
                // One helper serves every batch and entity. Its DC, OU and CN parts are
                // overwritten before each Group, User and OrganizationalUnit runs.
                ActiveDirectoryHelper ad = new ActiveDirectoryHelper(ConnectionInfo);
                response.Batches.Summary.DsaPort = ad.ConnectionInfo.DSAServerPort;
                response.Batches.Summary.AuthenticationType = ad.ConnectionInfo.AuthenticationType;
                Trace.WriteLine(string.Format("Get DSA Server stopwatch {0} ms", stopWatch.ElapsedMilliseconds));
                response.Batches.Summary.DsaServerName = ad.DsaServer;
                Trace.WriteLine(string.Format("After Get DSA Server stopwatch {0} ms", stopWatch.ElapsedMilliseconds));

                // The connection details are filled in before this check, so a response returned
                // for an empty request still carries the DSA server, port and authentication type.
                if ( batches == null || batches.Count == 0 )
                    throw new InvalidDataException("No batches were identified by the provided message. Make sure to only send valid (according to the schema) LDAP Adapter messages.");

                // Zero-based position of each batch in request order, written to its response
                // batch.
                int batchIndex = 0;

                foreach ( Batch batch in batches )
                {
                    Trace.WriteLine(string.Format("Start batch loop, stopwatch={0} ms",stopWatch.ElapsedMilliseconds));
                    // The response batch is added with status NotExecuted before any work. A batch
                    // that throws therefore still appears with its timing and a Failed status.
                    Response.Batch rBatch = new Response.Batch();
                    rBatch.BatchSummary.PartialExecution = false;
                    rBatch.guid = batch.guid;
                    rBatch.index = batchIndex++;
                    response.Batches.AddBatch(rBatch);
                    rBatch.BatchSummary.ReturnStatus = Response.ReturnStatusEnum.NotExecuted;
                    Stopwatch outerStopwatch = Stopwatch.StartNew();

                    try
                    {
                        // Each batch gets its own scope, using the option from its
                        // transactionScopeOption attribute (default Suppress). Leaving the block
                        // without Complete, as on any exception, disposes the scope without
                        // committing.
                        using ( TransactionScope transactionScope = new TransactionScope(batch.transactionScopeOption) )
                        {
                            // Entity blocks run in this fixed order, Group, User,
                            // OrganizationalUnit, Schema, AD, whatever their order in the request.
                            // Each entity present adds one Entity to the response batch before it
                            // executes.
                            if ( batch.Group != null )
                            {
                                Response.Entity groupEntity = new Response.Entity();
                                groupEntity.Name = Enum.GetName(typeof(Response.EntitiesEnum), Response.EntitiesEnum.Group);
                                ad.dcPart = batch.Group.With.DC;
                                ad.ouPart = batch.Group.With.OU;
                                ad.cnPart = batch.Group.With.CN;
                                rBatch.Entities.Add(groupEntity);
                                groupEntity.With = batch.Group.With;
                                // Each path-based block overwrites this flag, so when a batch has
                                // several such entities it reflects the last one present.
                                rBatch.BatchSummary.UsedCustomSearchFilter = ! string.IsNullOrEmpty(batch.Group.With.searchFilter);
                                batch.Group.Execute(groupEntity, ad);
                            }

                            if ( batch.User != null )
                            {
                                Response.Entity userEntity = new Response.Entity();
                                userEntity.Name = Enum.GetName(typeof(Response.EntitiesEnum), Response.EntitiesEnum.User);
                                ad.dcPart = batch.User.With.DC;
                                ad.ouPart = batch.User.With.OU;
                                ad.cnPart = batch.User.With.CN;
                                rBatch.Entities.Add(userEntity);
                                userEntity.With = batch.User.With;
                                rBatch.BatchSummary.UsedCustomSearchFilter = ! string.IsNullOrEmpty(batch.User.With.searchFilter);
                                batch.User.Execute(userEntity, ad);
                            }

                            if ( batch.OrganizationalUnit != null )
                            {
                                Response.Entity organizationalUnitEntity = new Response.Entity();
                                organizationalUnitEntity.Name = Enum.GetName(typeof(Response.EntitiesEnum), Response.EntitiesEnum.OrganizationalUnit);
                                ad.dcPart = batch.OrganizationalUnit.With.DC;
                                ad.ouPart = batch.OrganizationalUnit.With.OU;
                                ad.cnPart = batch.OrganizationalUnit.With.CN;
                                rBatch.Entities.Add(organizationalUnitEntity);
                                organizationalUnitEntity.With = batch.OrganizationalUnit.With;
                                rBatch.BatchSummary.UsedCustomSearchFilter = ! string.IsNullOrEmpty(batch.OrganizationalUnit.With.searchFilter);
                                batch.OrganizationalUnit.Execute(organizationalUnitEntity, ad);
                            }

                            // Schema and AD carry no With and set no path parts, so ad still holds
                            // the DC, OU and CN left by an earlier entity or batch.
                            if ( batch.Schema != null )
                            {
                                Response.Entity schemaEntity = new Response.Entity();
                                schemaEntity.Name = Enum.GetName(typeof(Response.EntitiesEnum), Response.EntitiesEnum.Schema);
                                schemaEntity.With = null;
                                rBatch.Entities.Add(schemaEntity);
                                batch.Schema.Execute(schemaEntity, ad);
                            }

                            if ( batch.AD != null )
                            {
                                Response.Entity adEntity = new Response.Entity();
                                adEntity.Name = Enum.GetName(typeof(Response.EntitiesEnum), Response.EntitiesEnum.AD);
                                adEntity.With = null;
                                rBatch.Entities.Add(adEntity);
                                batch.AD.Execute(adEntity, ad);
                            }
                            Trace.WriteLine(string.Format("Next batchloop stopwatch {0} ms",stopWatch.ElapsedMilliseconds));

                            // Reached only if every entity executed without throwing; this marks
                            // the scope to commit when it is disposed.
                            transactionScope.Complete();
                        }
                        Trace.WriteLine(string.Format("Stop batchloop stopwatch {0} ms",stopWatch.ElapsedMilliseconds));
                        // Batch duration includes disposing the transaction scope and is measured
                        // apart from the call's total.
                        outerStopwatch.Stop();
                        rBatch.BatchSummary.ExecutionDuration = outerStopwatch.ElapsedMilliseconds;
                        // Success replaces only the initial NotExecuted status.
                        if ( rBatch.BatchSummary.ReturnStatus == Response.ReturnStatusEnum.NotExecuted )
                            rBatch.BatchSummary.ReturnStatus = Response.ReturnStatusEnum.Success;
                    }
                    catch ( Exception ex )
                    {
                        outerStopwatch.Stop();
                        rBatch.BatchSummary.ExecutionDuration = outerStopwatch.ElapsedMilliseconds;
                        rBatch.BatchSummary.ReturnStatus = Response.ReturnStatusEnum.Failed;
                        Trace.WriteLine(string.Format("LDAP - Execute - Batch loop: {0}",ex.ToString()));
                        message.Position = 0;

                        // Stopping is enforced only when there is more than one batch. A single
                        // failing batch is swallowed here whatever continueOnError says, and its
                        // Failed status decides the overall result below. With continueOnError
                        // false in a multi-batch request, the wrapped exception ends the loop, so
                        // later batches are never added to the response.
                        if ( ! batch.continueOnError && batches.Count > 1 )
                        {
                            rBatch.BatchSummary.PartialExecution = true;
                            throw new Exception("Execution of operations in Batch aborted due to message parameter 'continueOnError'='false'."
                                , ex);
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                // Records the failure in the summary. The response is returned only if the request
                // asked for it; otherwise the original exception propagates after the finally
                // block runs.
                response.Batches.Summary.ExceptionMessage = ex.Message;
                // The serializer escapes the dump's ampersands itself.
                response.Batches.Summary.ExceptionMessageExtended = ex.DumpExceptionInfo();
                response.Batches.Summary.ReturnStatus = Response.ReturnStatusEnum.Failed;
                Trace.WriteLine(string.Format("LDAP - Execute: {0}",ex.ToString()));

                if ( ! returnResponseMessageOnExceptions )
                    throw;
            }
            finally
            {
                stopWatch.Stop();
                response.Batches.Summary.ExecutionDuration = stopWatch.ElapsedMilliseconds;
            }

            // Derives the overall status from the batch statuses. Example: with three batches and
            // one Failed, failed=1 of 3 gives Warning, while three Failed gives Failed. An empty
            // request answered after its exception has no batches and a Failed summary, so
            // failed=0 equals Count=0 and the result stays Failed.
            int notSuccess = response.Batches.Batch.Where(b => b.BatchSummary.ReturnStatus != Response.ReturnStatusEnum.Success).Count();

            if ( notSuccess == 0 && response.Batches.Summary.ReturnStatus == Response.ReturnStatusEnum.NotExecuted )
                response.Batches.Summary.ReturnStatus = Response.ReturnStatusEnum.Success;
            else
            {
                int failed = response.Batches.Batch.Where(b => b.BatchSummary.ReturnStatus == Response.ReturnStatusEnum.Failed).Count();

                if ( response.Batches.Batch.Count == failed )
                    response.Batches.Summary.ReturnStatus = Response.ReturnStatusEnum.Failed;
                else
                    response.Batches.Summary.ReturnStatus = Response.ReturnStatusEnum.Warning;
            }

            return ObjectToXmlStream(response);
        }

        /// <summary>
        /// Serializes the response as compact XML, with no declaration, indentation or line breaks,
        /// into a new MemoryStream that the caller owns.
        /// </summary>
        public Stream ObjectToXmlStream(Response.LDAPResponse response)
        {
            Stream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            // With character checking off, characters outside the XML character range in directory
            // values do not make the writer throw.
            settings.CheckCharacters = false;           
            settings.Indent = false;
            settings.OmitXmlDeclaration = true;
            settings.NewLineChars = string.Empty;
            settings.NewLineHandling = NewLineHandling.None;

            using ( XmlWriter xmlWriter = XmlWriter.Create(stream, settings) )
            {
                XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces();
                // An empty prefix and namespace pair stops the serializer from adding xsi and xsd
                // declarations to the root element.
                xmlSerializerNamespaces.Add("", "");
                // Response.Property is passed as an extra type so the serializer can write
                // instances of it where a less specific type is declared.
                XmlSerializer xmlSerializer = new XmlSerializer(response.GetType(), new Type[] { typeof(Response.Property) });
                xmlSerializer.Serialize(xmlWriter, response, xmlSerializerNamespaces);
                // Closing flushes the writer. CloseOutput defaults to false, so the memory stream
                // stays open and can be rewound below.
                xmlWriter.Close();
            }

            stream.Position = 0;

            return stream;
        }

        /// <summary>
        /// Parses the request into Batch objects and returns three values from the first Batches
        /// element through out parameters. Elements are looked up by local name with no namespace.
        /// </summary>
        protected List<Batch> GetBatches(Stream message, out Guid batchesGuid, out bool returnResponseMessageOnExceptions, out XElement passThruContent)
        {
            Trace.WriteLine(string.Format("LDAP - GetBatches - Stream Size: {0}", message.Length));
            // Reads from the start wherever earlier code left the stream, so the stream must be
            // seekable, as the Length read above also requires.
            message.Seek(0, SeekOrigin.Begin);
            message.Position = 0;
            XDocument xDocument = XDocument.Load(message, LoadOptions.None);
            XNamespace ns = "http://northwind.example/BizTalk/Adapters/LDAP/Request/1.0";
            passThruContent = null;

            // Takes the first element nested anywhere under a PassThruContent element, in document
            // order. A PassThruContent holding only text leaves this null.
            if ( xDocument.Descendants("PassThruContent").Count() > 0 )
            {
                passThruContent = xDocument.Descendants("PassThruContent").Descendants().FirstOrDefault();
            }

            // Only the first Batches element is read. With none, the guid is Guid.Empty; a Batches
            // element without a guid attribute throws.
            batchesGuid = xDocument.Descendants("Batches").Select(batches => Guid.Parse(batches.Attribute("guid").Value)).FirstOrDefault();

            // A missing attribute means false. Present values go through bool.Parse, so only true
            // or false in any letter case are accepted.
            returnResponseMessageOnExceptions = xDocument
                .Descendants("Batches")
                .Select(batches => batches.AttributeValueNull("returnResponseMessageOnExceptions", false))
                .FirstOrDefault();

            // Every Batch under any Batches element becomes one Batch, in document order. Within a
            // batch only direct child entity elements count, and only the first of each kind is
            // used; an absent kind stays null and Execute skips it. Each batch needs a guid
            // attribute, and ToList forces all parsing here, so one malformed batch fails the
            // whole call before any batch runs.
            return xDocument
                .Descendants("Batches")
                .Descendants("Batch")
                .Select(batch => new Batch()
                {
                    transactionScopeOption = batch.AttributeValueNull("transactionScopeOption", TransactionScopeOption.Suppress),
                    continueOnError = batch.AttributeValueNull("continueOnError", false),
                    guid = Guid.Parse(batch.Attribute("guid").Value),
                    User = batch
                        .Elements("User")
                        .Select(user => new User()
                        {
                            With = user.Descendants("With").Select(withElement => CreateWithObject(withElement)).FirstOrDefault(),
                            Operations = user.Element("Operations"),
                            ConnectionInfo = ConnectionInfo
                        })
                        .FirstOrDefault(),
                    Group = batch
                        .Elements("Group")
                        .Select(groupElement => new Group()
                        {
                            With = groupElement.Descendants("With").Select(withElement => CreateWithObject(withElement)).FirstOrDefault(),
                            Operations = groupElement.Element("Operations"),
                            ConnectionInfo = ConnectionInfo
                        })
                        .FirstOrDefault(),
                    OrganizationalUnit = batch
                        .Elements("OrganizationalUnit")
                        .Select(ou => new OrganizationalUnit()
                        {
                            With = ou.Descendants("With").Select(withElement => CreateWithObject(withElement)).FirstOrDefault(),
                            Operations = ou.Element("Operations"),
                            ConnectionInfo = ConnectionInfo
                        })
                        .FirstOrDefault(),
                    Schema = batch
                        .Elements("Schema")
                        .Select(schema => new Schema()
                        {
                            Operations = schema.Element("Operations"),
                            ConnectionInfo = ConnectionInfo
                        })
                        .FirstOrDefault(),
                    AD = batch
                        .Elements("AD")
                        .Select(adElement => new AD()
                        {
                            Operations = adElement.Element("Operations"),
                            ConnectionInfo = ConnectionInfo
                        })
                        .FirstOrDefault()
                })
                .ToList();
        } //GetBatches
    } //LDAP

    /// <summary>
    /// Attribute readers that tolerate nulls: a null element or absent attribute yields the
    /// caller's default. A present but unparsable value throws the parse method's own exception
    /// unchanged.
    /// </summary>
    public static class XElementHelper
    {
        /// <summary>
        /// Returns the attribute value, or an empty string when the attribute is optional and
        /// absent. Any failure, including a required value that is missing or empty, becomes a
        /// plain Exception naming the attribute. For a required 'name' the message reads: Failed to
        /// read value for attribute: 'name'. Value must be provided.
        /// </summary>
        public static string Attribute(this XElement element, string attributeName, bool valueRequired)
        {
            try
            {
                string retVal = valueRequired ? null : string.Empty;
                string valueMissingExceptionMsg = string.Format("Value for property '{0}' is missing. A value must be provided for this attribute since it has been deemed required by current operation."
                    , attributeName);

                if ( element != null )
                {
                    XAttribute attribute = element.Attribute(attributeName);

                    if ( attribute != null )
                        retVal = attribute.Value;
                }

                if ( valueRequired && ( retVal == null || retVal.Length == 0 ) )
                    throw new ArgumentException(valueMissingExceptionMsg, attributeName);

                return retVal;
            }
            catch ( Exception )
            {
                throw new Exception(string.Format("Failed to read value for attribute: '{0}'{1}."
                    , attributeName
                    , valueRequired ? ". Value must be provided" : ". Value is optional"));
            }
        }

        /// <summary>
        /// Same as the overload above, but a value given must also start, ignoring case, with the
        /// prefix of the given path part. For example, "ou=Sales" passes for OU, while "Sales"
        /// throws.
        /// </summary>
        public static string Attribute(this XElement element, string attributeName, PathPartEnum part, bool valueRequired)
        {
            try
            {
                string retVal = valueRequired ? null : string.Empty;

                if ( element != null )
                {
                    XAttribute attribute = element.Attribute(attributeName);
                    if ( attribute != null )
                        retVal = attribute.Value;
                }

                if ( valueRequired && ( retVal == null || retVal.Length == 0 ) )
                    throw new ArgumentException(string.Format("Value for property '{0}' is missing. A value must be provided for this attribute since it has been deemed required by current operation.", attributeName), attributeName);

                // An optional path part that is missing or empty is returned as an empty string
                // without the prefix test.
                if ( retVal.Length == 0 )
                    return retVal;

                // The prefix test upper-cases the value first, so 'ou=Sales' and 'Ou=Sales' pass.
                // Only the start is checked, so 'OU=' alone also passes.
                switch ( part )
                {
                    case PathPartEnum.CN:
                        if ( ! retVal.ToUpper().StartsWith("CN=") )
                            throw new ArgumentException(string.Format("Provided CN part does not begin with 'CN=' and is therefor invalid. Attribute value 'CN' = '{0}'. Make sure to use pattern CN=name. Correct message and retry operation.", retVal)
                                , "CN");
                        break;
                    case PathPartEnum.OU:
                        if ( ! retVal.ToUpper().StartsWith("OU=") )
                            throw new ArgumentException(string.Format("Provided OU part does not begin with 'OU=' and is therefor invalid. Attribute value 'OU' = '{0}'. Make sure to use pattern OU=name. Correct message and retry operation.", retVal)
                                , "OU");
                        break;
                    case PathPartEnum.DC:
                        if ( ! retVal.ToUpper().StartsWith("DC=") )
                            throw new ArgumentException(string.Format("Provided DC part does not begin with 'DC=' and is therefor invalid. Attribute value 'DC' = '{0}'. Make sure to use pattern DC=name. Correct message and retry operation.", retVal)
                                , "DC");
                        break;
                    // Any other PathPartEnum value throws; like the prefix errors, the catch below
                    // wraps it.
                    default:
                        throw new NotImplementedException(string.Format("Not implemented exception: Switch in static extension method Attribute (XElementHelper) for Enum '{0}' with value {1} is not implemented.",
                            typeof(PathPartEnum).Name,
                            Enum.GetName(typeof(PathPartEnum), part)));
                }

                return retVal;
            }
            catch ( Exception ex )
            {
                // The original exception is kept as the inner exception, so the specific prefix or
                // missing-value message stays available to callers.
                throw new Exception(string.Format("Failed to read value from attribute: '{0}'.", attributeName), ex);
            }
        }

        /// <summary>
        /// Returns an empty string for a null element or an absent attribute. An attribute that is
        /// present but empty also gives an empty string, so the two cases cannot be told apart.
        /// </summary>
        public static string AttributeValueNull(this XElement element, string attributeName)
        {
            if ( element == null )
                return "";

            XAttribute attribute = element.Attribute(attributeName);
            return attribute == null ? "" : attribute.Value;
        }

        /// <summary>
        /// An absent attribute gives the default. Present values go through bool.Parse, so 'True'
        /// or 'false' work but '1' throws FormatException.
        /// </summary>
        public static bool AttributeValueNull(this XElement element, string attributeName, bool defaultValueIfMissing)
        {
            if ( element == null )
                return defaultValueIfMissing;

            XAttribute attribute = element.Attribute(attributeName);
            return attribute == null ? defaultValueIfMissing : bool.Parse(attribute.Value);
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and also accepts numeric strings, so 'Required' and
        /// '0' parse but 'required' throws ArgumentException.
        /// </summary>
        public static TransactionScopeOption AttributeValueNull(this XElement element, string attributeName, TransactionScopeOption defaultValueIfMissing)
        {
            if ( element == null )
                return defaultValueIfMissing;

            XAttribute attribute = element.Attribute(attributeName);
            return attribute == null ? defaultValueIfMissing : (TransactionScopeOption)Enum.Parse(typeof(TransactionScopeOption), attribute.Value);
        }

        /// <summary>
        /// Same rules as the TransactionScopeOption overload, applied to SearchScope names such as
        /// Base, OneLevel and Subtree.
        /// </summary>
        public static SearchScope AttributeValueNull(this XElement element, string attributeName, SearchScope defaultValueIfMissing)
        {
            if ( element == null )
                return defaultValueIfMissing;

            XAttribute attribute = element.Attribute(attributeName);
            return attribute == null ? defaultValueIfMissing : (SearchScope)Enum.Parse(typeof(SearchScope), attribute.Value);
        }

        /// <summary>
        /// int.Parse throws FormatException for text such as 'abc' and OverflowException outside
        /// the Int32 range, for example '3000000000'.
        /// </summary>
        public static int AttributeValueNull(this XElement element, string attributeName, int defaultValueIfMissing)
        {
            if ( element == null )
                return defaultValueIfMissing;

            XAttribute attribute = element.Attribute(attributeName);
            return attribute == null ? defaultValueIfMissing : int.Parse(attribute.Value);
        }

        /// <summary>
        /// Same case-sensitive Enum.Parse rules, applied to ActiveDirectoryPropertyTypeEnum.
        /// </summary>
        public static ActiveDirectoryPropertyTypeEnum AttributeValueNull(this XElement element, string attributeName, ActiveDirectoryPropertyTypeEnum defaultValueIfMissing)
        {
            if ( element == null )
                return defaultValueIfMissing;

            XAttribute attribute = element.Attribute(attributeName);
            return attribute == null ? defaultValueIfMissing : (ActiveDirectoryPropertyTypeEnum)Enum.Parse(typeof(ActiveDirectoryPropertyTypeEnum), attribute.Value);
        }

        /// <summary>
        /// Returns the element's Value, which joins the text of all its descendant nodes; a null
        /// element gives an empty string.
        /// </summary>
        public static string ElementValueNull(this XElement element, string elementName)
        {
            if ( element == null )
                return "";

            return element.Value == null ? "" : element.Value;
        }
    } //XElementHelper
} //IS.BizTalk.Adapters.LDAP
