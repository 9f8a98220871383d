/*
 * Turns directory objects into response records and parses request XML for a directory adapter.
 * Bound entries and search results both feed their property collections through
 * AddPropertiesForObjectToRecord, which filters by the comma-separated returnProperties, and
 * AddProperty, which turns each raw value into one string Property. COM large integers become
 * dates, minutes, days or numbers, DN-with-binary values a B32 string, GUIDs and SIDs their text
 * forms, some binary attributes Base64, and other values XML-checked text. Mismatch warnings go
 * onto the caller's Operation record, only for the record at index 0. Other helpers build search,
 * property and member objects from request elements.
 */
using Primer.Common.ActiveDirectory;
using IS.BizTalk.Adapters.LDAP.Response;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Security.Principal;
using System.Xml;
using DirectoryEntry = IS.BizTalk.Adapters.LDAP.Response.DirectoryEntry;
using SearchResult = System.DirectoryServices.SearchResult;

namespace IS.BizTalk.Adapters.LDAP {
    /// <summary>
    /// Declares no abstract members; derived helpers call the protected builders below and reach
    /// the connection details through ConnectionInfo.
    /// </summary>
    public abstract class LDAPHelper {
        private ConnectionInfo connectionInfo;

        public ConnectionInfo ConnectionInfo {
            get { return connectionInfo; }
            set { connectionInfo = value; }
        }

        /// <summary>
        /// Creates an Operation, attaches it to entity.Operations before filling it, and returns it
        /// so later steps can add warnings or lower the status; it starts at Success with zero
        /// records found. The name is XName.ToString(), so a namespaced element gives
        /// "{namespace}local" and a plain one just its local name.
        /// </summary>
        protected Operation CreateOperationRecord(Entity entity, int index, XElement operationXElement) {
            var operationResponse = new Operation();
            operationResponse.RecordsFoundCount = 0;
            entity.Operations.Add(operationResponse);
            operationResponse.Name = string.Format("{0}", operationXElement.Name.ToString());
            operationResponse.index = index;
            operationResponse.ReturnStatus = ReturnStatusEnum.Success;
            return operationResponse;
        }

        /// <summary>
        /// Builds the response record from a bound entry: Name is the entry's relative name, not
        /// its full path, and the path is passed on only to become the DN property.
        /// </summary>
        protected DirectoryEntry CreateDirectoryEntryResponse(Operation operationResponse, int i, System.DirectoryServices.DirectoryEntry de, string returnProperties) {
            var directoryEntryResponse = new DirectoryEntry();
            directoryEntryResponse.Name = de.Name;
            directoryEntryResponse.index = i;
            directoryEntryResponse.SchemaClassName = de.SchemaClassName;

            AddPropertiesForObjectToRecord(de.Properties, returnProperties, directoryEntryResponse, de.Name, de.Path);

            if (!string.IsNullOrEmpty(returnProperties)) {
                // Spaces are stripped before the split, so "cn, mail" and "cn,mail" both give two
                // names.
                var returnPropertyList = returnProperties.Replace(" ", "").Trim().Split(',');
                // Multi-valued properties add one Property per value, so names are made distinct
                // before counting. Example: returnProperties "cn,mail,DN" on an object without
                // mail yields names cn and DN, a count of 2 against 3 requested, which raises the
                // warning.
                var numOfReturnedPropertiesDistinct = directoryEntryResponse.Properties.Select(p => p.name).Distinct().ToList().Distinct().Count();
                if (returnPropertyList.Length != numOfReturnedPropertiesDistinct) {
                    // Only the first record reports the mismatch, so a search returning many
                    // entries adds the warning once; later records with a different count add
                    // nothing.
                    if (directoryEntryResponse.index == 0) {
                        operationResponse.Warnings += string.Format("Number of properties to be returned from provided parameter attribute 'returnProperties' was '{0}'. Number of unique matching properties: {1}.\r\n", returnPropertyList.Length, numOfReturnedPropertiesDistinct);
                        operationResponse.ReturnStatus = ReturnStatusEnum.Warning;
                    }
                }
            }
            return directoryEntryResponse;
        }

        /// <summary>
        /// Returns the first value of the result's name property as text, or "[Missing]" when the
        /// result is null, has no properties, or lacks name.
        /// </summary>
        public string GetName(SearchResult sr) {
            if (sr != null && sr.Properties.Count > 0) {
                if (sr.Properties.Contains("name")) {
                    return string.Format("{0}", sr.Properties["name"][0]);
                }
            }
            return "[Missing]";
        }

        /// <summary>
        /// The relative name (such as "CN=Sales") of the entry an LDAP path names: the first part of
        /// the distinguished name after the path's server, read off the path so that the entry is
        /// not bound for it.
        /// </summary>
        protected string GetRelativeName(string path) {
            // A part ends at the first comma or slash that no backslash escapes.
            return Regex.Match(path, @"(?<=/)(?:\\.|[^\\,/])+(?=(?:,(?:\\.|[^\\/])*)?$)").Value;
        }

        /// <summary>
        /// Same lookup as GetName for objectCategory; when several values exist only the first is
        /// returned.
        /// </summary>
        public string GetObjectCategory(SearchResult sr) {
            if (sr != null && sr.Properties.Count > 0) {
                if (sr.Properties.Contains("objectCategory")) {
                    return string.Format("{0}", sr.Properties["objectCategory"][0]);
                }
            }
            return "[Missing]";
        }
        /// <summary>
        /// Search-result form of the record builder: Name is the full sr.Path here, objectName is
        /// used only in error messages and path only as the DN value. The schema class comes from
        /// the caller because a SearchResult has no SchemaClassName of its own.
        /// </summary>
        protected DirectoryEntry CreateDirectoryEntryResponse(Operation operationResponse, int i, SearchResult sr, string returnProperties, string objectName, string path, string schemaClassName) {
            var directoryEntryResponse = new DirectoryEntry();
            directoryEntryResponse.Name = sr.Path;
            directoryEntryResponse.index = i;
            directoryEntryResponse.SchemaClassName = schemaClassName;

            AddPropertiesForObjectToRecord(sr.Properties, returnProperties, directoryEntryResponse, objectName, path);
            if (!string.IsNullOrEmpty(returnProperties)) {
                var returnPropertyList = returnProperties.Replace(" ", "").Trim().Split(',');
                var numOfReturnedPropertiesDistinct = directoryEntryResponse.Properties.Select(p => p.name).Distinct().ToList().Distinct().Count();
                if (returnPropertyList.Length != numOfReturnedPropertiesDistinct) {
                    if (directoryEntryResponse.index == 0) {
                        operationResponse.Warnings += string.Format("Number of properties to be returned from provided parameter attribute 'returnProperties' was '{0}'. Number of unique matching properties: {1}.\r\n", returnPropertyList.Length, numOfReturnedPropertiesDistinct);
                        operationResponse.ReturnStatus = ReturnStatusEnum.Warning;
                    }
                }
            }
            return directoryEntryResponse;
        }

        /// <summary>
        /// Walks every property of a bound entry and adds its values through AddProperty. With
        /// returnProperties empty every value is added; otherwise a value is added once per exact,
        /// case-sensitive match in the list, so a name listed twice is added twice though counted
        /// once by the distinct check.
        /// </summary>
        protected void AddPropertiesForObjectToRecord(PropertyCollection rpc, string returnProperties, DirectoryEntry directoryEntryResponse, string objectName, string path) {
            foreach (string propertyName in rpc.PropertyNames) {
                try {
                    long count = rpc[propertyName].Count;
                    if (count <= 0) {
                        continue;
                    }

                    // The type of the first value decides how every value of this property is
                    // converted.
                    Type type = rpc[propertyName][0].GetType();
                    for (int propertyIndex = 0; propertyIndex < count; propertyIndex++) {
                        if (!string.IsNullOrEmpty(returnProperties)) {
                            string[] properties = returnProperties.Replace(" ", "").Trim().Split(',');
                            foreach (string p in properties) {
                                if (p == propertyName) {
                                    // A fresh enumerator is passed on each call, so
                                    // GetDNBinaryValue walks the values from the start every time.
                                    AddProperty(propertyName, propertyIndex, rpc[propertyName].GetEnumerator(), rpc[propertyName][propertyIndex], type, directoryEntryResponse, objectName);
                                }
                            }
                        }
                        else {
                            AddProperty(propertyName, propertyIndex, rpc[propertyName].GetEnumerator(), rpc[propertyName][propertyIndex], type, directoryEntryResponse, objectName);
                        }
                    }

                }
                catch (Exception ex) {
                    // Any failure, including one AddProperty already wrapped, is wrapped again
                    // with the property name and ends the whole record.
                    throw new Exception(string.Format("Failed to retrieve value for property '{0}'.", propertyName), ex);
                }
            }
            if (!string.IsNullOrEmpty(returnProperties)) {
                // When returnProperties mentions DN, the entry's path is appended as a DN Property
                // after all directory properties, so DN counts as a matched name in the builders'
                // warning check.
                if (returnProperties.Contains("DN")) {
                    directoryEntryResponse.Properties.Add(new Property { name = "DN", value = string.Format("{0}", path) });
                }
            }
        }

        /// <summary>
        /// Search-result counterpart of the overload above, with the same filtering and DN
        /// handling.
        /// </summary>
        protected void AddPropertiesForObjectToRecord(ResultPropertyCollection rpc, string returnProperties, DirectoryEntry directoryEntryResponse, string objectName, string path) {
            foreach (string propertyName in rpc.PropertyNames) {
                try {
                    long count = rpc[propertyName].Count;
                    if (count <= 0) {
                        continue;
                    }

                    Type type = rpc[propertyName][0].GetType();
                    for (int propertyIndex = 0; propertyIndex < rpc[propertyName].Count; propertyIndex++) {
                        if (!string.IsNullOrEmpty(returnProperties)) {
                            string[] properties = returnProperties.Replace(" ", "").Trim().Split(',');
                            foreach (string p in properties) {
                                // Names in a search result's property collection are lowercase, so
                                // the requested name is lowercased to match; mixed-case entries in
                                // returnProperties still select their property here, unlike the
                                // case-sensitive compare for bound entries.
                                if (p.ToLower() == propertyName) {
                                    AddProperty(propertyName, propertyIndex, rpc[propertyName].GetEnumerator(), rpc[propertyName][propertyIndex], type, directoryEntryResponse, objectName);
                                }
                            }
                        }
                        else {
                            AddProperty(propertyName, propertyIndex, rpc[propertyName].GetEnumerator(), rpc[propertyName][propertyIndex], type, directoryEntryResponse, objectName);
                        }
                    }
                }
                catch (Exception ex) {
                    throw new Exception(string.Format("Failed to retrieve value for property '{0}'.", propertyName), ex);
                }
            }

            if (!string.IsNullOrEmpty(returnProperties)) {
                if (returnProperties.Contains("DN")) {
                    directoryEntryResponse.Properties.Add(new Property { name = "DN", value = string.Format("{0}", path) });
                }
            }
        }

        /// <summary>
        /// Reads the value at propertyIndex from a multi-valued DN-with-binary property by late
        /// binding on the COM object's DNString and BinaryValue properties. The binary part becomes
        /// hex without dashes, so bytes AB 01 with DN CN=X give "B32:AB01:CN=X". The loop runs on
        /// past the match but appends only at the matching index, so the result holds one value, or
        /// is empty when the index is beyond the values.
        /// </summary>
        private string GetDNBinaryValue(System.Collections.IEnumerator rpc, string propertyName, int propertyIndex) {
            string strRet = string.Empty;
            int i = 0;
            while (rpc.MoveNext()) {
                if (i == propertyIndex) {
                    object dnWithBinary = rpc.Current;
                    Type dnWithBinaryType = dnWithBinary.GetType();
                    object objDN = dnWithBinaryType.InvokeMember("DNString", System.Reflection.BindingFlags.GetProperty, null, dnWithBinary, null);
                    object objBinary = dnWithBinaryType.InvokeMember("BinaryValue", System.Reflection.BindingFlags.GetProperty, null, dnWithBinary, null);
                    string strBinary = BitConverter.ToString(((byte[])objBinary)).Replace("-", "");
                    strRet += string.Format("B32:{0}:{1}", strBinary, objDN);

                }
                i++;
            }
            return strRet;
        }
        /// <summary>
        /// Converts one raw value into a Property whose name is lowercased. COM objects take the
        /// first branch, where read errors become a marker value instead of an exception; every
        /// other type takes the second, where errors reach the outer catch and are rethrown with
        /// the property and object names.
        /// </summary>
        private void AddProperty(string propertyName, int propertyIndex, System.Collections.IEnumerator rpcMulti, object rpcValue, Type type, DirectoryEntry directoryEntryResponse, string objectName) {
            try {
                string propertyNameToLower = propertyName.ToLower();
                string valueString = string.Empty;

                if (type.FullName == "System.__ComObject") {
                    try {
                        if (propertyNameToLower == "otherwellknownobjects" || propertyNameToLower == "wellknownobjects") {
                            valueString = GetDNBinaryValue(rpcMulti, propertyName, propertyIndex);
                        }
                        else {
                            // Any other COM value is treated as a large integer.
                            long longValue = LongFromLargeInteger(rpcValue, propertyName);

                            // Zero and both Int64 limits are reported as the text of
                            // DateTime.MaxValue rather than converted.
                            if (longValue == 0 || longValue == Int64.MaxValue || longValue == Int64.MinValue) {
                                valueString = DateTime.MaxValue.ToString();
                            }
                            else {
                                try {

                                    // The two durations hold negative tick counts, so the value is
                                    // negated before whole minutes are taken; 1 hour 30 minutes is
                                    // reported as 90.
                                    if (propertyNameToLower == "lockoutduration" || propertyNameToLower == "lockoutobservationwindow")
                                        valueString = ((long)TimeSpan.FromTicks(longValue * -1).TotalMinutes).ToString();
                                    else if (propertyNameToLower == "ridavailablepool")
                                        valueString = longValue.ToString();
                                    else if (propertyNameToLower == "maxpwdage" || propertyNameToLower == "minpwdage") {
                                        // Whole days of the negated tick count:
                                        // -36,288,000,000,000 ticks is 42 days and is reported as
                                        // 42.
                                        valueString = TimeSpan.FromTicks(longValue * -1).Days.ToString();
                                    }
                                    else
                                        valueString = DateTime.FromFileTime(longValue).ToString();


                                }
                                catch {
                                    // A value DateTime.FromFileTime rejects, such as a negative
                                    // one, is shown as the raw number instead.
                                    valueString = string.Format("{0}", longValue);
                                }
                            }
                        }
                        directoryEntryResponse.Properties.Add(new Property { name = propertyNameToLower, value = string.Format("{0}", valueString) });
                    }
                    catch (Exception e) {
                        // A failure reading a COM value, including one from LongFromLargeInteger,
                        // is stored as the value with this prefix and the message, so the record
                        // still completes.
                        valueString = "LDAP_ADAPTER_FAILED_TO_READ_VALUE: " + e.Message;
                        directoryEntryResponse.Properties.Add(new Property { name = propertyNameToLower, value = string.Format("{0}", valueString) });
                    }
                }
                else {
                    // This compare uses the exact attribute casing, unlike the lowercase compare
                    // in the COM branch; the DN and binary parts are read by reflection on the
                    // value's own type and formatted as B32:hex:DN.
                    if (propertyName == "otherWellKnownObjects" || propertyName == "wellKnownObjects") {
                        object objDN = type.InvokeMember("DNString", System.Reflection.BindingFlags.GetProperty, null, rpcValue, null);
                        object objBinary = type.InvokeMember("BinaryValue", System.Reflection.BindingFlags.GetProperty, null, rpcValue, null);
                        string strBinary = BitConverter.ToString(((byte[])objBinary)).Replace("-", "");
                        valueString = string.Format("B32:{0}:{1}", strBinary, objDN);
                        directoryEntryResponse.Properties.Add(new Property { name = propertyNameToLower, value = string.Format("{0}", valueString) });
                    }
                    else if (propertyNameToLower == "objectguid" && type == typeof(byte[])) {
                        // Guid's byte-array constructor needs exactly 16 bytes and reads the first
                        // three groups little-endian; another length throws and reaches the outer
                        // catch.
                        directoryEntryResponse.Properties.Add(new Property { name = propertyNameToLower, value = string.Format("{0}", new Guid((byte[])rpcValue)) });
                    }
                    else if (propertyNameToLower == "objectsid" && type == typeof(byte[])) {
                        // See if binary representation of Object SID is convertable to string using the to string method of the SecurityIdentifier object
                        byte[] sid = (byte[])rpcValue;
                        try {
                            // Reads the binary SID from offset 0; ToString gives the S-1-... text
                            // form.
                            SecurityIdentifier securityIdentifier = new SecurityIdentifier(sid, 0);
                            directoryEntryResponse.Properties.Add(new Property { name = propertyNameToLower, value = string.Format("{0}", securityIdentifier.ToString()) });
                        }
                        catch {
                            // A SID the constructor rejects falls back to the XML-checked text of
                            // the value.
                            string encodedRpcValue = EncodeIllegalCharacters(rpcValue, out var encodingSucceeded);

                            // The encoded flag marks values that failed the XML character check
                            // and were name-encoded, so a reader knows to decode them.
                            if (encodingSucceeded) {
                                directoryEntryResponse.Properties.Add(new Property { name = propertyNameToLower, value = encodedRpcValue });
                            }
                            else {
                                directoryEntryResponse.Properties.Add(new Property {
                                    name = propertyNameToLower,
                                    value = encodedRpcValue,
                                    encoded = true
                                });
                            }
                        }
                    }
                    else if (propertyNameToLower == "dnsrecord" || propertyNameToLower == "dsasignature" || propertyNameToLower == "auditingpolicy" || propertyNameToLower == "ipsecdata") {
                        // These binary attributes are reported as Base64 of their bytes.
                        if (type == typeof(byte[])) {
                            valueString = Convert.ToBase64String((byte[])rpcValue);
                        }
                        else {
                            byte[] bytes = (byte[])rpcValue;
                            valueString = Convert.ToBase64String(bytes);
                        }
                        directoryEntryResponse.Properties.Add(new Property { name = propertyNameToLower, value = string.Format("{0}", valueString) });
                    }
                    else {
                        // Every other value is formatted as text; if it holds characters XML does
                        // not allow, it is name-encoded and flagged.
                        string encodedRpcValue = EncodeIllegalCharacters(rpcValue, out var encodingSucceeded);

                        if (encodingSucceeded) {
                            directoryEntryResponse.Properties.Add(new Property { name = propertyNameToLower, value = encodedRpcValue });
                        }
                        else {
                            directoryEntryResponse.Properties.Add(new Property {
                                name = propertyNameToLower,
                                value = encodedRpcValue,
                                encoded = true
                            });
                        }
                    }
                }
            }
            catch (Exception e) {
                throw new Exception(string.Format("Failed to set property '{0}' for  object with name '{1}'.", propertyName, objectName), e);
            }
        }

        /// <summary>
        /// Formats the value by string interpolation, so null gives an empty string. If
        /// XmlConvert.VerifyXmlChars rejects any character, the whole text goes through
        /// XmlConvert.EncodeName, which escapes characters as _xHHHH_ sequences: a U+0001 between a
        /// and b becomes a_x0001_b. isValid reports whether the original text passed, not the
        /// result.
        /// </summary>
        private static string EncodeIllegalCharacters(object rpcValue, out bool isValid) {
            string input = $"{rpcValue}";
            try {
                XmlConvert.VerifyXmlChars(input);
                isValid = true;
            }
            catch {
                isValid = false;
            }

            if (!isValid) {
                input = XmlConvert.EncodeName(input);
            }

            return input;
        }

        /// <summary>
        /// Combines the COM large integer's HighPart and LowPart, read by late binding, into one
        /// 64-bit value; nTSecurityDescriptor is not read and yields 0.
        /// </summary>
        private long LongFromLargeInteger(object largeInteger, string propertyName) {
            if (propertyName == "nTSecurityDescriptor")
                return 0;
            else {
                try {
                    Type type = largeInteger.GetType();
                    int highPart = (int)type.InvokeMember("HighPart", System.Reflection.BindingFlags.GetProperty, null, largeInteger, null);
                    int lowPart = (int)type.InvokeMember("LowPart", System.Reflection.BindingFlags.GetProperty, null, largeInteger, null);
                    // LowPart is cast to uint so it is not sign-extended: HighPart 1 and LowPart
                    // -1 give 4,294,967,296 | 4,294,967,295 = 8,589,934,591, whereas without the
                    // cast the high half would be filled with ones and the result would be -1.
                    return (long)highPart << 32 | (uint)lowPart;
                }
                catch (Exception e) {
                    // The wrapped exception is caught by AddProperty's COM branch and stored as
                    // the marker value.
                    throw new Exception(string.Format("Failed to convert property '{0}'.", propertyName), e);
                }
            }
        }

        /// <summary>
        /// Reads a With search description from attributes. DC is read directly, so an element
        /// without a DC attribute throws a NullReferenceException; the other attributes go through
        /// XElementHelper. returnProperties passes through string.Format, so an absent attribute
        /// gives an empty string rather than null, which the property walkers treat as no filter;
        /// spaces are removed here too.
        /// </summary>
        protected With CreateWithObject(XElement with) {
            return new With() {
                CN = XElementHelper.AttributeValueNull(with, "CN"),
                OU = XElementHelper.AttributeValueNull(with, "OU"),
                DC = with.Attribute("DC").Value,
                expectedMatchCount = XElementHelper.AttributeValueNull(with, "expectedMatchCount"),
                searchScope = XElementHelper.AttributeValueNull(with, "searchScope", SearchScope.Base),
                sizeLimit = XElementHelper.AttributeValueNull(with, "sizeLimit", 0),
                searchFilter = XElementHelper.AttributeValueNull(with, "searchFilter"),
                returnProperties = string.Format("{0}", XElementHelper.AttributeValueNull(with, "returnProperties")).Replace(" ", "")
            };
        }


        /// <summary>
        /// Collects every Property element under any Properties descendant of the given element.
        /// The name attribute is read directly, so a Property without it throws a
        /// NullReferenceException once ToList runs the deferred query.
        /// </summary>
        protected List<ActiveDirectoryProperty> GetProperties(XElement properties) {
            var adProperties =
                from property in properties.Descendants("Properties").Descendants("Property")
                select new ActiveDirectoryProperty {
                    Name = property.Attribute("name").Value,
                    Value = XElementHelper.AttributeValueNull(property, "value"),
                    ContentType = XElementHelper.AttributeValueNull(property, "contentType", ActiveDirectoryPropertyTypeEnum.String)
                };

            return adProperties.ToList<ActiveDirectoryProperty>();
        }

        /// <summary>
        /// Creates one entry per child element named collectionMemberName, using the distinguished
        /// name adHelper builds from its CN, OU and DC attributes. Creating an entry does not
        /// contact the directory; reading Name in the loop below forces the bind, so a member that
        /// does not exist or cannot be reached fails there. On success the caller owns the returned
        /// entries and must dispose them.
        /// </summary>
        protected List<System.DirectoryServices.DirectoryEntry> SelectMembers(XElement memberCollection, string collectionMemberName, ActiveDirectoryHelper adHelper) {
            List<System.DirectoryServices.DirectoryEntry> directoryEntryMembers = null;
            // Grab all elements of type that matches name specified.
            directoryEntryMembers =
                (from user in memberCollection.Elements(collectionMemberName)
                select new System.DirectoryServices.DirectoryEntry(
                    adHelper.GetDistinguishedName(
                        XElementHelper.Attribute(user, "CN",
                        PathPartEnum.CN,
                        true),
                        XElementHelper.Attribute(user, "OU",
                        PathPartEnum.OU,
                        true),
                        XElementHelper.Attribute(user, "DC",
                        PathPartEnum.DC,
                        true)))
                    ).ToList<System.DirectoryServices.DirectoryEntry>();
            string strTemp = string.Empty;
            foreach (System.DirectoryServices.DirectoryEntry directoryEntryMember in directoryEntryMembers) {
                try { // testing if it works. If it does not, return with exception grabbing the message and apply to the missing member exception!
                    strTemp = directoryEntryMember.Name;
                }
                catch (DirectoryServicesCOMException dse) {
                    // For directory COM errors the server's extended error text is added to the
                    // message. The entries of the list are disposed, as no caller gets them.
                    directoryEntryMembers.ForEach(member => member.Dispose());
                    throw new MissingMemberException(string.Format("A problem occured while querying for Member with proposed path='{0}'. Make sure this member exists and/or is accessible with current credentials. {1}", directoryEntryMember.Path, dse.ExtendedErrorMessage), dse);
                }
                catch (Exception e) {
                    directoryEntryMembers.ForEach(member => member.Dispose());
                    throw new MissingMemberException(string.Format("A problem occured while querying for Member with proposed path='{0}'. Make sure this member exists and/or is accessible with current credentials.", directoryEntryMember.Path), e);
                }
            }
            return directoryEntryMembers;
        }
    }
}
