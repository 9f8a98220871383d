/*
 * Wraps System.DirectoryServices to manage objects in an LDAP or Active Directory directory. It
 * builds LDAP paths from the connection's server and port plus the cnPart, ouPart and dcPart
 * fields, then creates, updates, renames, moves, deletes, searches and restores deleted objects,
 * and handles account-control flags, passwords and group membership. Most path-based methods bind
 * to DistinguishedName, which is rebuilt from those shared fields on every read, and several
 * methods overwrite cnPart first, so the order of calls on one instance changes which object later
 * calls address. IsActiveDirectory is written only by the DsaServer getter, and IsActive,
 * FindGroups and FindOUs branch on it.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices.Protocols;
using System.Linq;
using Oracle.DataAccess.Client;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using SearchScope = System.DirectoryServices.SearchScope;

namespace Primer.Common.ActiveDirectory
{
    /// <summary>
    /// Each bind opens a new DirectoryEntry with the user name, password and authentication type
    /// from ConnectionInfo. One instance also carries the current target object through cnPart, so
    /// it should not be shared by callers that each need a different target at the same time.
    /// </summary>
    public class ActiveDirectoryHelper
    {
        /// <summary>
        /// The three parts are the leading RDN, the container path and the domain suffix that
        /// GetDistinguishedName joins, left to right, into one LDAP path.
        /// </summary>
        public string dcPart;
        /// <summary>
        /// Written only through the ouPart setter, which passes the value through EscapeADStrings.
        /// </summary>
        private string _ouPart;
        /// <summary>
        /// Rename, Exists(name, dn), Update(dn, name, ...), Delete(dn, name) and RecoverDeleted all
        /// write this field, and the first two restore the old value afterwards.
        /// </summary>
        public string cnPart;
        /// <summary>
        /// Server, port, credentials and authentication type that every bind, search and directory
        /// context in this class uses.
        /// </summary>
        public ConnectionInfo ConnectionInfo { get; set; }

        /// <summary>
        /// Keeps the given ConnectionInfo when it names a server. Otherwise it builds a replacement
        /// on port 389 with no authentication, and the server name for it comes from the DsaServer
        /// getter.
        /// </summary>
        public ActiveDirectoryHelper(ConnectionInfo ConnectionInfo)
        {
            if (!string.IsNullOrEmpty(ConnectionInfo.DSAServer))
            {
                this.ConnectionInfo = ConnectionInfo;
            }
            else
            {
                this.ConnectionInfo = new ConnectionInfo
                {
                    DSAServer = this.DsaServer,
                    DSAServerPort = 389,
                    AuthenticationType = AuthenticationTypes.None
                };
            }
        }

        /// <summary>
        /// The constructors chain so that each one sets one more path part on top of the previous
        /// one: dc, then ou, then cn.
        /// </summary>
        public ActiveDirectoryHelper(ConnectionInfo ConnectionInfo, string dcPart) : this(ConnectionInfo)
        {
            this.dcPart = dcPart;
        }

        public ActiveDirectoryHelper(ConnectionInfo ConnectionInfo, string ouPart, string dcPart) : this(ConnectionInfo, dcPart)
        {
            // Goes through the property setter, so the value passes through EscapeADStrings before
            // it is stored.
            this.ouPart = ouPart;
        }

        public ActiveDirectoryHelper(ConnectionInfo ConnectionInfo, string cnPart, string ouPart, string dcPart) : this(ConnectionInfo, ouPart, dcPart)
        {
            this.cnPart = cnPart;
        }

        /// <summary>
        /// False until the DsaServer getter runs or a caller sets it. When the constructor keeps a
        /// given ConnectionInfo, nothing reads DsaServer, so the directory is treated as non-AD
        /// until this value is set some other way.
        /// </summary>
        public bool IsActiveDirectory { get; set; }

        /// <summary>
        /// DirectoryEntry.Exists takes only a path, so the user name and password in ConnectionInfo
        /// play no part in this check.
        /// </summary>
        public bool Exists()
        {
            if (DirectoryEntry.Exists(DistinguishedName))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public string ouPart
        {
            get { return _ouPart; }
            // EscapeADStrings returns its argument as given, so the stored value is exactly what
            // the caller passed.
            set { _ouPart = EscapeADStrings(value); }
        }

        /// <summary>
        /// Binds to the server's RootDSE and returns its dnsHostName when the entry has that
        /// attribute, setting IsActiveDirectory to true. Otherwise it returns the configured
        /// DSAServer and sets the flag to false. Every read performs a network bind.
        /// </summary>
        public string DsaServer
        {
            get
            {
                // With no configured server, the serverless RootDSE path is used.
                string rootDSE = "LDAP://rootDSE"; //to make sure IsActiveDirectory is set correctly
                if (!string.IsNullOrEmpty(this.ConnectionInfo.DSAServer))
                {
                    if (this.ConnectionInfo.DSAServerPort != 0)
                    {
                        rootDSE = string.Format("LDAP://{0}:{1}/RootDSE", this.ConnectionInfo.DSAServer, this.ConnectionInfo.DSAServerPort);
                    }
                    else
                    {
                        rootDSE = string.Format("LDAP://{0}:{1}/RootDSE", this.ConnectionInfo.DSAServer, 389);
                    }
                }

                // If RootDSE lists no properties at all, the loop never runs, so the result stays
                // empty and IsActiveDirectory keeps its previous value.
                string serverName = string.Empty;
                try
                {
                    using (DirectoryEntry rootDSEEntry = new DirectoryEntry(rootDSE, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
                    {
                        // Property names are compared in lower case. The loop stops at
                        // dnsHostName, so only the properties seen before it are traced.
                        foreach (string propName in rootDSEEntry.Properties.PropertyNames)
                        {
                            if (propName.ToLower() == "dnshostname")
                            {
                                serverName = (string)rootDSEEntry.Properties["dnsHostName"].Value;
                                this.IsActiveDirectory = true;
                                break;
                            }
                            else
                            {
                                // This runs for every property that comes before dnsHostName. The
                                // defaults are therefore overwritten once dnsHostName turns up,
                                // and they remain only when the attribute is absent.
                                this.IsActiveDirectory = false;
                                serverName = this.ConnectionInfo.DSAServer;
                            }
                            for (int k = 0; k < rootDSEEntry.Properties[propName].Count; k++)
                            {
                                string value = rootDSEEntry.Properties[propName][k].ToString();
                                Trace.WriteLine(propName + ":" + value);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure is rethrown as a plain Exception that names the RootDSE path,
                    // with the directory's extended error text added when there is one.
                    string errorInfo = string.Format("Failed to contact dsaServer for query '{0}'. Make sure the server is operational and valid credentials are being used.", rootDSE);

                    if (ex is DirectoryServicesCOMException)
                    {
                        errorInfo = errorInfo + "\r\n" + ((DirectoryServicesCOMException)ex).ExtendedErrorMessage;
                    }
                    // When a non-default authentication type is configured, the message also
                    // reports the port, because that combination commonly needs a different port.
                    if (this.ConnectionInfo.AuthenticationType != AuthenticationTypes.None)
                    {
                        errorInfo = errorInfo + string.Format("\r\nSome none default authentication type is being used, make sure configured Port '{0}' is valid for current configuration", this.ConnectionInfo.DSAServerPort);
                    }
                    throw new Exception(errorInfo, ex);
                }

                return serverName;
            }
        }

        /// <summary>
        /// Checks membership by loading every member of the group and comparing entry names. Only
        /// Name, the relative name such as "CN=Ann", is compared, so entries in different
        /// containers with the same relative name count as a match.
        /// </summary>
        public bool UserIsMemberOfGroup(DirectoryEntry user, DirectoryEntry group)
        {
            List<DirectoryEntry> users = this.GetUsersInGroup(group);

            foreach (DirectoryEntry de in users)
            {
                if (user.Name == de.Name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Calls the ADSI Members method on the group and wraps each returned COM object in a new
        /// DirectoryEntry. Returns null for a null group and an empty list for a group with no
        /// members.
        /// </summary>
        public List<DirectoryEntry> GetUsersInGroup(DirectoryEntry groupDirectoryEntry)
        {
            if (groupDirectoryEntry == null)
            {
                return null;
            }

            List<DirectoryEntry> usersInGroup = new List<DirectoryEntry>();
            foreach (object member in (System.Collections.IEnumerable)groupDirectoryEntry.Invoke("Members", (object[])null))
            {
                DirectoryEntry user = new DirectoryEntry(member);
                usersInGroup.Add(user);
            }

            return usersInGroup;
        }

        /// <summary>
        /// Restores a deleted user from its tombstone. It finds the tombstone whose path equals
        /// de.Path, then sends one LDAP modify that removes isDeleted and gives the object a new
        /// distinguished name outside the deleted-objects container.
        /// </summary>
        public void RecoverDeleted(DirectoryEntry de)
        {
            // The filter already begins with "&", so Find searches for
            // "(&(objectCategory=person)(isDeleted=TRUE))" below DistinguishedName with tombstone
            // results switched on, and it applies no size limit and no match-count check.
            using (var coll = Find("&(objectCategory=person)", SearchScope.Subtree, true, 0, null, null))
            {
                // The given entry's tombstone is the search result with its path; the entry's Name
                // also serves the fallback path and the error text.
                var tombstone = coll.Cast<SearchResult>().FirstOrDefault(s => s.Path == de.Path);
                if (tombstone == null)
                {
                    throw new InvalidOperationException(string.Format("Failed to recover deleted user '{0}'.", de.Name));
                }
                // The matching search result is turned into a bound entry so that the tombstone's
                // lastKnownParent and distinguishedName can be read.
                var tombstoneEntry = tombstone.GetDirectoryEntry();

                var rootDSE = new DirectoryEntry("LDAP://rootDSE", ConnectionInfo.UserName, ConnectionInfo.Password, ConnectionInfo.AuthenticationType);

                // The raw LDAP connection goes to the host named by RootDSE's dnsHostName, using
                // the process's default network credentials with Negotiate rather than the user
                // name and password from ConnectionInfo.
                var adLdapConn = new LdapConnection(new LdapDirectoryIdentifier((string)rootDSE.Properties["dnsHostName"].Value), CredentialCache.DefaultNetworkCredentials, AuthType.Negotiate);
                using (adLdapConn)
                {
                    adLdapConn.Bind();
                    // Protocol version 3 is set on the session options after the bind.
                    adLdapConn.SessionOptions.ProtocolVersion = 3;
                    // Removing isDeleted together with replacing distinguishedName in the same
                    // request is what turns the tombstone back into a live object.
                    var deleteTombstoneAttr = new DirectoryAttributeModification();
                    deleteTombstoneAttr.Name = "isDeleted";
                    deleteTombstoneAttr.Operation = DirectoryAttributeOperation.Delete;

                    var parentDN = (string)tombstoneEntry.Properties["lastKnownParent"].Value; //if null recover at DN=DomainDN

                    // With no lastKnownParent, cnPart is set from the entry's name and the
                    // helper's composed DistinguishedName becomes the target. That cnPart value
                    // stays on the instance after the method returns.
                    if(parentDN == null)
                    {
                        cnPart = string.Format("CN={0}", de.Name);
                        parentDN = DistinguishedName;
                    }
                    else
                    {
                        // The object gets back its RDN: the tombstone's RDN without the
                        // "\0ADEL:<guid>" the deletion appended.
                        var tombstoneDN = tombstoneEntry.Properties["distinguishedName"][0].ToString();
                        // For example, a tombstone DN "CN=Ann\0ADEL:<guid>,CN=Deleted
                        // Objects,DC=x" is cut before "\0ADEL:" to give "CN=Ann", and with
                        // lastKnownParent "OU=Staff,DC=x" the target becomes
                        // "CN=Ann,OU=Staff,DC=x". A DN without that marker makes IndexOf return
                        // -1, and Substring then throws.
                        parentDN = string.Format("{0},{1}", tombstoneDN.Substring(0, tombstoneDN.IndexOf("\\0ADEL:")), parentDN);
                    }

                    var moveObjectAttr = new DirectoryAttributeModification();
                    moveObjectAttr.Name = "distinguishedName";
                    moveObjectAttr.Operation = DirectoryAttributeOperation.Replace;

                    moveObjectAttr.Add(parentDN);

                    // The modify request addresses the tombstone by its current deleted DN.
                    var modRequest = new ModifyRequest(tombstoneEntry.Properties["distinguishedName"][0].ToString(), deleteTombstoneAttr, moveObjectAttr);
                    // The directory hides deleted objects unless the request carries the
                    // show-deleted control.
                    modRequest.Controls.Add(new ShowDeletedControl());
                    
                    var modResponse = (ModifyResponse)adLdapConn.SendRequest(modRequest);

                    // A result code other than Success is traced and raised as
                    // InvalidOperationException, with the server's message as the inner exception.
                    if (modResponse.ResultCode != ResultCode.Success)
                    {
                        Trace.WriteLine(modResponse.ErrorMessage);
                        throw new InvalidOperationException(string.Format("Failed to recover deleted user '{0}'.", de.Name), new Exception(modResponse.ErrorMessage));
                    }
                }

                // This commit runs after the LDAP modify has already succeeded.
                tombstoneEntry.CommitChanges();
                tombstoneEntry.Close();
            }
        }

        /// <summary>
        /// Reads the account-disable bit of userAccountControl through a fresh bind that uses the
        /// helper's credentials. Outside Active Directory every user counts as active.
        /// </summary>
        public bool IsActive(DirectoryEntry user)
        {
            bool isActive = false;

            if (!this.IsActiveDirectory)
            {
                return true;
            }

            using (DirectoryEntry isActiveUserDE = new DirectoryEntry(user.Path, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
            {
                if (isActiveUserDE != null)
                {
                    // The bit is masked out and inverted. A value with the disable flag set gives
                    // false, and a value without it gives true.
                    isActive = !Convert.ToBoolean((int)isActiveUserDE.Properties["userAccountControl"].Value & (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);
                    isActiveUserDE.Close();
                }
            }
            return isActive;
        }

        /// <summary>
        /// Sets or clears only the disable bit and leaves every other userAccountControl flag as it
        /// was. The change is written with its own bind that uses the helper's credentials.
        /// </summary>
        public void EnableOrDisableUser(System.DirectoryServices.DirectoryEntry user, bool enable)
        {
            using (DirectoryEntry userEntry = new DirectoryEntry(user.Path, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
            {
                if (userEntry != null)
                {
                    int val = (int)userEntry.Properties["userAccountControl"].Value;
                    if (enable)
                    {
                        // Enabling clears the disable bit with AND NOT. Disabling sets it with OR,
                        // so calling either one twice in a row changes nothing further.
                        userEntry.Properties["userAccountControl"].Value = val & ~(int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;
                    }
                    else
                    {
                        userEntry.Properties["userAccountControl"].Value = val | (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;
                    }
                    userEntry.CommitChanges();
                    userEntry.Close();
                }
            }
        }

        /// <summary>
        /// Checks a user name and password by binding to the user's path with them. Reading
        /// NativeObject forces the bind.
        /// </summary>
        public bool Authenticate(DirectoryEntry user, string userName, string password)
        {
            bool authenticated = false;
            try
            {
                // Only DirectoryServicesCOMException is turned into false. Any other exception
                // reaches the caller.
                DirectoryEntry de = new DirectoryEntry(user.Path, userName, password, this.ConnectionInfo.AuthenticationType);
                object nativeObject = de.NativeObject;
                authenticated = true;
            }
            catch (DirectoryServicesCOMException)
            {
            }
            return authenticated;
        }

        /// <summary>
        /// A null or empty password is skipped without any error, so the account's password stays
        /// unchanged.
        /// </summary>
        public void SetPassword(string password, DirectoryEntry childEntry)
        {
            if (!string.IsNullOrEmpty(password))
            {
                try
                {
                    // Calls the ADSI SetPassword method and then commits.
                    childEntry.Invoke("SetPassword", new[] { password });
                    childEntry.CommitChanges();
                }
                catch (Exception e)
                {
                    // Any failure is wrapped in a message that reports whether the Secure flag is
                    // set and names the configured server, since Active Directory refuses password
                    // sets over a connection that is not secure.
                    throw new Exception(string.Format("Failed to set password. For Windows Active Directory you must use a connection with the 'Secure' flag provided, set by AuthenticationType and use DNS to resolve DSAServerName. Current connection has the 'Secure' flag set = '{0}' and DSAServerName='{1}'.", ConnectionInfo.AuthenticationType.HasFlag(AuthenticationTypes.Secure), ConnectionInfo.DSAServer), e);
                }
            }
        }

        /// <summary>
        /// Works from the entry's current userAccountControl. It always clears the disable and
        /// password-not-required bits, ORs in flags, clears each name in removeflags and clears
        /// don't-expire-password when pwdLastSet is "0". The value is written only when it differs
        /// from the starting value.
        /// </summary>
        public void SetUserAccountControl(string flags, string removeflags, DirectoryEntry childEntry, List<ActiveDirectoryProperty> properties)
        {
            var val = (ADS_USER_FLAG_ENUM)childEntry.Properties["userAccountControl"].Value;
            // The starting value is kept so the directory write can be skipped when nothing
            // changed.
            var val_before = val;

            val &= ~ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;   //Always enable the account
            val &= ~ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD;   //This makes sure Password not needed flag is always removed

            if (!string.IsNullOrEmpty(flags))
            {
                // Parsing errors in flags are raised as ArgumentException by GetUserFlags, before
                // anything is written.
                var setFlags = this.GetUserFlags(flags);

                val |= setFlags;
            }
            if (!string.IsNullOrEmpty(removeflags))
            {
                // Accepts both "A,B" and "A | B". Spaces are removed and pipes become commas, and
                // then each name is handled on its own.
                foreach (var flag in removeflags.Replace(" ", string.Empty).Replace("|", ",").Split(new[] { ',' }))
                {
                    ADS_USER_FLAG_ENUM enumValue;
                    // A name that fails to parse leaves enumValue at 0, so the mask below is all
                    // ones and the value stays the same. Unknown names in removeflags are
                    // therefore ignored rather than reported.
                    Enum.TryParse(flag, out enumValue);

                    val &= ~enumValue;
                }
            }

            if (properties != null && properties.Count > 0)
            {
                // pwdLastSet set to "0" forces a password change at next logon. Clearing
                // don't-expire-password keeps that forced change from being cancelled.
                if (properties.Exists(p => p.Name == "pwdLastSet" && p.Value == "0"))
                {
                    val &= ~ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD; //Always expire password if pwdLastSet = 0
                }
            }

            try
            {
                if (val_before != val)
                {
                    // InvokeSet writes through ADSI, and CommitChanges then sends the change to
                    // the directory.
                    childEntry.InvokeSet("userAccountControl", new object[] { val });
                    childEntry.CommitChanges();
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Failed to set property 'userAccountControl' with flags='{0}', removeflags='{1}'.", flags, removeflags), e);
            }
        }

        /// <summary>
        /// Turns "A | B" or "A,B" into one combined flag value through Enum.TryParse.
        /// </summary>
        private ADS_USER_FLAG_ENUM GetUserFlags(string flags)
        {
            try
            {
                ADS_USER_FLAG_ENUM retval;
                if (!Enum.TryParse(flags.Replace(" ", string.Empty).Replace("|", ","), out retval))
                {
                    // This ArgumentException, like any other failure here including a null flags
                    // string, is caught by the catch below and replaced with the message about
                    // separators.
                    throw new ArgumentException(string.Format("Provided flags can't be parsed, invalid values exists.", flags));
                }
                return retval;
            }
            catch
            {
                throw new ArgumentException(string.Format("Failed to parse provided flags. Make sure to separate items with a comma (,). Whitespaces should be removed.\r\nflags={0}", flags), "flags");
            }
        }

        /// <summary>
        /// Adds the user to the group or removes it, after checking that both entries exist. Asking
        /// for the state the user is already in returns without writing anything.
        /// </summary>
        public void AddOrRemoveUserFromGroup(DirectoryEntry user, DirectoryEntry group, bool add)
        {
            if (add)
            {
                // These existence checks use only the path, so they run under the calling thread's
                // security context and not under ConnectionInfo's credentials.
                if (!DirectoryEntry.Exists(group.Path))
                {
                    throw new Exception(string.Format("Add user to group failed. Cannot add user '{0}' to group '{1}' since the group does not exist or is not accessible for this thread due to security limitations. Ensure the group and user exists and set appropriate user access rights.", user.Name, group.Name));
                }
                if (!DirectoryEntry.Exists(user.Path))
                {
                    throw new Exception(string.Format("Add user to group failed. Cannot add user '{0}' to group '{1}' since the user '{0}' does not exist or is not accessible for this thread due to security limitations. Ensure the group and user exists and set appropriate user access rights.", user.Name, group.Name));
                }

                // The membership test loads every member of the group, so its cost grows with the
                // size of the group.
                if (UserIsMemberOfGroup(user, group))
                {
                    return;
                }
            }
            else
            {
                if (!DirectoryEntry.Exists(group.Path))
                {
                    throw new Exception(string.Format("Remove user from group failed. Cannot remove user from group '{0}' since the group does not exist or is not accessible for this thread due to security limitations. Ensure the group and user exists and set appropriate user access rights.", group.Name));
                }
                if (!DirectoryEntry.Exists(user.Path))
                {
                    throw new Exception(string.Format("Remove user from group failed. Cannot remove user from group '{0}' since the user '{1}' does not exist or is not accessible for this thread due to security limitations. Ensure the group and user exists and set appropriate user access rights.", group.Name, user.Name));
                }

                if (!UserIsMemberOfGroup(user, group))
                {
                    return;
                }
            }

            // With the property cache off, the ADSI add and remove calls act on the directory
            // instead of a local copy.
            group.UsePropertyCache = false;
            if (add)
            {
                // ADSI add and remove take the member's ADsPath, not its distinguished name.
                group.Invoke("add", new[] { user.Path });
            }
            else
            {
                group.Invoke("remove", new[] { user.Path });
            }
            // Sends the group's membership change to the directory.
            group.CommitChanges();
        }

        /// <summary>
        /// Moves the object that this helper's DistinguishedName points to into the container that
        /// the destination helper's DistinguishedName points to. Both binds use this helper's
        /// credentials.
        /// </summary>
        public void Move(ActiveDirectoryHelper destination)
        {
            using (DirectoryEntry newChild = new DirectoryEntry(this.DistinguishedName, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
            {
                using (DirectoryEntry newParent = new DirectoryEntry(destination.DistinguishedName, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
                {
                    Move(newChild, newParent);
                    newParent.Close();
                }
                newChild.Close();
            }
        }

        /// <summary>
        /// Renames the child "dn=oldName" under the current ou and dc parts to "dn=newName".
        /// </summary>
        public void Rename(string dn, string oldName, string newName)
        {
            // cnPart is saved here and put back at the end, so the helper points where it did
            // before the call.
            var tmpCnPart = cnPart;
            this.cnPart = string.Format("{0}={1}", dn, oldName);
            using (DirectoryEntry entry = new DirectoryEntry(this.DistinguishedName, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
            {
                entry.UsePropertyCache = false;
                // Rename takes the new relative name only, and the object stays in its parent
                // container.
                entry.Rename(string.Format("{0}={1}", dn, newName));
                entry.CommitChanges();
                entry.Close();
            }
            this.cnPart = tmpCnPart;
        }

        /// <summary>
        /// Unlike Rename and Exists(name, dn), this leaves cnPart set to "dn=name", so
        /// DistinguishedName keeps pointing at the updated object afterwards.
        /// </summary>
        public void Update(string dn, string name, List<ActiveDirectoryProperty> properties)
        {
            this.cnPart = string.Format("{0}={1}", dn, name);

            using (DirectoryEntry childEntry = new DirectoryEntry(this.DistinguishedName, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
            {
                if (childEntry != null)
                {
                    SetProperties(properties, childEntry);
                    childEntry.Close();
                }
            }
        }

        public DirectoryEntry Update2(string dn, string name, List<ActiveDirectoryProperty> properties, string parentPath)
        {
            // The path comes from GetDistinguishedName with dn, name and parentPath passed as its
            // cn, ou and dc arguments. The returned entry stays open, and the caller owns it.
            var childEntry = new DirectoryEntry(GetDistinguishedName(dn, name, parentPath), this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType);

            if (childEntry != null)
            {
                SetProperties(properties, childEntry);

                return childEntry;
            }
            else
            {
                throw new Exception(string.Format("Update failed, object not found. Path={0}", childEntry.Path));
            }
        }

        /// <summary>
        /// Applies the properties to an entry that the caller has already bound, using that entry's
        /// own credentials.
        /// </summary>
        public void Update(DirectoryEntry directoryEntry, List<ActiveDirectoryProperty> properties)
        {
            if (directoryEntry != null)
            {
                SetProperties(properties, directoryEntry);
            }
            else
            {
                throw new Exception(string.Format("Update failed, object not found. Path={0}", directoryEntry.Path));
            }
        }

        /// <summary>
        /// Checks for "dn=name" under the current ou and dc parts and puts cnPart back afterwards.
        /// </summary>
        public bool Exists(string name, string dn)
        {
            var tmp = this.cnPart;
            this.cnPart = string.Format("{0}={1}", dn, name);
            var exists = DirectoryEntry.Exists(DistinguishedName);
            this.cnPart = tmp;

            return exists;
        }

        /// <summary>
        /// Replaces attribute values on an entry. Values are grouped by attribute name, each
        /// attribute is cleared once, and then each value in the group is written and committed on
        /// its own.
        /// </summary>
        protected void SetProperties(List<ActiveDirectoryProperty> properties, DirectoryEntry childEntry)
        {
            // A null or empty list returns before anything is cleared or committed.
            if (properties == null || properties.Count == 0)
            {
                return;
            }

            // Grouping lets several list entries with the same name build up one multi-valued
            // attribute instead of overwriting each other.
            var groupedProperties = properties.GroupBy(property => property.Name);

            foreach (var propertyByNameGroup in groupedProperties)
            {
                var propertyName = propertyByNameGroup.FirstOrDefault().Name; //Each group contain one name i.e. it is grouped by the name, select first
                try
                {
                    if (propertyName != "sAMAccountName" && propertyName != "objectClass") // cannot clear Read-Only and can't exists by default since it must be setinside different statements
                    {
                        // The attribute is cleared even when every value given for it is empty, so
                        // a property with an empty value empties that attribute on the entry.
                        childEntry.Properties[propertyName].Clear();
                    }
                }
                catch (Exception)
                {
                    throw new InvalidOperationException(string.Format("Cannot clear attribute '{0}'. Please report the name of this attribute to support@vendor.example. You will need a fix and an update - don't worry we will fix this one for you promptly.", propertyName));
                }

                // Counts the values of this group that have been committed, and the error messages
                // report it to show which value failed.
                var i = 0;
                foreach (var p in propertyByNameGroup)
                {
                    try
                    {
                        switch (p.Name)
                        {
                            // sAMAccountName is written through ADSI and committed at once, apart
                            // from the commit after the switch.
                            case "sAMAccountName":
                                //Always set, to force sync sAMAccountName when using pre W2K
                                childEntry.InvokeSet("sAMAccountName", new object[] { p.Value });
                                childEntry.CommitChanges();
                                break;

                            case "jpegPhoto":
                            case "thumbnailPhoto":
                                // Image attributes take either the bytes of a file whose path is
                                // given in Value, or the value text with every space removed.
                                if (p.ContentType == ActiveDirectoryPropertyTypeEnum.LoadFromFilePath)
                                {
                                    // A LoadFromFilePath value that is empty fails this existence
                                    // check and raises the path error.
                                    if (System.IO.File.Exists(p.Value))
                                    {
                                        if (!string.IsNullOrEmpty(p.Value))
                                        {
                                            childEntry.Properties[p.Name].Add((System.IO.File.ReadAllBytes(p.Value)));
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception(string.Format("Provided path '{0}' to image does not exist or is not accessible.", p.Value));
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(p.Value))
                                    {
                                        childEntry.Properties[p.Name].Add(p.Value.Replace(" ", ""));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                break;

                            default:

                                // "name" is refused here because it can only change through
                                // Rename.
                                if (p.Name != "name")
                                {
                                    try
                                    {
                                        // Empty values are skipped, so a property entry with an
                                        // empty value only keeps the clear done above.
                                        if (!string.IsNullOrEmpty(p.Value))
                                        {
                                            // The first value goes in through InvokeSet. Later
                                            // values are added to the collection unless an equal
                                            // value is already present, so duplicates in the input
                                            // are written once.
                                            if (childEntry.Properties[p.Name].Count == 0)
                                            {
                                                childEntry.InvokeSet(p.Name, p.Value);
                                                Trace.WriteLine(string.Format("Set Property '{0}'='{1}'", p.Name, p.Value));
                                            }
                                            else
                                            {
                                                if (!childEntry.Properties[p.Name].Contains(p.Value))
                                                {
                                                    childEntry.Properties[p.Name].Add(p.Value);
                                                    Trace.WriteLine(string.Format("Set Property '{0}'='{1}'", p.Name, p.Value));
                                                }
                                                else
                                                {
                                                    Trace.WriteLine(string.Format("NOT Set Property '{0}'='{1}'", p.Name, p.Value));
                                                }
                                            }
                                        }
                                        break;
                                    }
                                    catch (Exception exp)
                                    {
                                        // This exception and the one for "name" are caught by the
                                        // outer catch (Exception) below and wrapped again with the
                                        // entry's path and the index of the value.
                                        throw new ArgumentOutOfRangeException(string.Format("Set property value failed for property: '{0}'. This ususally dependends on constraints on the schema. Make sure provided values are acceptable.", p.Name), exp);
                                    }
                                }
                                else
                                {
                                    throw new ArgumentException("Set property failed for property 'name'. This attribute can only be changed in a 'Rename' operation.", p.Name);
                                }
                        }

                        // The commit after each value lets a schema violation surface on the exact
                        // value that caused it.
                        childEntry.CommitChanges();
                        i = i + 1;
                    }
                    catch (DirectoryServicesCOMException exp)
                    {
                        // The more specific DirectoryServicesCOMException is caught before
                        // COMException, so the directory's extended error text is added to the
                        // message.
                        throw new Exception(string.Format("Operation failed to set property '{0}' with value ='{1}' for object with path (distinguishedName) = '{2}'. Index of grouped property by name (can be 0..n) GroupedPropertyIndexByName={3}. ExtendedErrorMessage={4}", new[] { p.Name, p.Value, this.DistinguishedName, i.ToString(), exp.ExtendedErrorMessage }), exp);
                    }
                    catch (System.Runtime.InteropServices.COMException exp)
                    {
                        // A COMException's inner message is added only when there is one.
                        if (exp.InnerException == null)
                        {
                            throw new Exception(string.Format("Operation failed to set property '{0}' with value ='{1}' for object with path (distinguishedName) = '{2}'. Index of grouped property by name (can be 0..n) GroupedPropertyIndexByName={3}.", new[] { p.Name, p.Value, this.DistinguishedName, i.ToString() }), exp);
                        }
                        else
                        {
                            throw new Exception(string.Format("Operation failed to set property '{0}' with value ='{1}' for object with path (distinguishedName) = '{2}'. Index of grouped property by name (can be 0..n) GroupedPropertyIndexByName={3}. COMException={4}", new[] { p.Name, p.Value, this.DistinguishedName, i.ToString(), exp.InnerException.Message }), exp);
                        }
                    }
                    catch (Exception exp)
                    {
                        throw new Exception(string.Format("Operation failed to set property '{0}' with value ='{1}' for object with path (distinguishedName) = '{2}'. Index of grouped property by name (can be 0..n) GroupedPropertyIndexByName={3}.", new[] { p.Name, p.Value, this.DistinguishedName, i.ToString() }), exp);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the direct child of the parent entry with the given dn and name, or null when there is none
        /// </summary>
        public DirectoryEntry ChildExists(string dn, string name, DirectoryEntry parent)
        {
            string userPath = parent.Path;
            if (!(userPath == null || userPath.Length == 0))
            {
                //i need the child DN to be the name of the item i want the retreive and not all its parents
                var checkName = string.Format("{0}={1}", dn, name);
                // Compares each direct child's Name, its relative name, with "dn=name". The search
                // does not go below the direct children, and the first match is returned.
                foreach (DirectoryEntry child in parent.Children)
                {
                    if (child.Name == checkName)
                    {
                        return child;
                    }
                }

                return null;
            }
            return null;
        }

        /// <summary>
        /// If the localhost is a member or the domain then the root
        /// is the distinguished DomainDN else the root is the local server
        /// And hope noone is trying to remotely access another server with a different base...
        /// </summary>
        public string DistinguishedName
        {
            get
            {
                // Rebuilt on every read from cnPart, ouPart and dcPart, so any change to those
                // fields, including temporary ones made by other methods, changes the path that is
                // returned.
                return EscapeADStrings(GetDistinguishedName(cnPart, ouPart, dcPart));
            }
        }

        public string GetDistinguishedName(string cn, string ou, string dc)
        {
            string ldap = "LDAP://";
            string localDc = null;


            // A null dc gives the local machine's WinNT provider path and ignores cn, ou and the
            // server settings. An empty dc still takes the LDAP branch.
            if (dc == null)
            {
                dc = "WinNT://" + Environment.MachineName;
                return dc;
            }

            if (!string.IsNullOrEmpty(dc) && dc.ToUpper().IndexOf(ldap.ToUpper()) == 0)
            {
                localDc = dc.Replace(ldap, "");
            }
            else
            {
                localDc = dc;
            }

            // A colon or slash would mean dc carries a server or port. Those must come from
            // ConnectionInfo, so such a dc is refused.
            if (localDc.IndexOf(":") > -1 || localDc.IndexOf("/") > -1)
            {
                throw new Exception(string.Format("Provided DC is not supported. Connection related information must be set using Adapter properties. Invalid DC Part = '{0}'", dc));
            }

            // Trailing commas are trimmed because a separator comma is added after each part when
            // the parts are joined.
            if (!string.IsNullOrEmpty(cn) && cn.EndsWith(","))
            {
                cn = cn.TrimEnd(new char[] { ',' });
            }

            if (!string.IsNullOrEmpty(ou) && ou.EndsWith(","))
            {
                ou = ou.TrimEnd(new char[] { ',' });
            }

            // Empty parts become null and are then left out of the join along with their commas.
            if (cn == string.Empty)
            {
                cn = null;
            }

            if (ou == string.Empty)
            {
                ou = null;
            }

            // A port of 0 falls back to the standard LDAP port 389, as in DsaServer.
            return string.Concat(ldap, this.ConnectionInfo.DSAServer, ":", this.ConnectionInfo.DSAServerPort != 0 ? this.ConnectionInfo.DSAServerPort : 389, "/", cn == null ? "" : cn + ",", ou == null ? "" : ou + ",", localDc);
        }

        /// <summary>
        /// Lists each attribute as "name=value" on its own line, joined by CRLF. A null entry, or
        /// one with no properties, gives an empty string.
        /// </summary>
        public string ToString(DirectoryEntry directoryEntry)
        {
            if (directoryEntry == null || directoryEntry.Properties == null || directoryEntry.Properties.Count == 0)
            {
                return string.Empty;
            }
            StringBuilder val = new StringBuilder();
            foreach (string prop in directoryEntry.Properties.PropertyNames)
            {
                if (val.Length > 0)
                {
                    val.Append("\r\n");
                }

                // Value gives the attribute's single value, and string.Format turns that into
                // text.
                val.Append(prop).Append("=").Append(string.Format("{0}", directoryEntry.Properties[prop].Value));
            }
            return val.ToString();
        }

        /// <summary>
        /// Creates "dn=name" of class schemaClassName under the current DistinguishedName. The new
        /// object is committed first and the properties are applied afterwards, each with its own
        /// commit.
        /// </summary>
        internal virtual void CreateInternal(string dn, string name, string schemaClassName, List<ActiveDirectoryProperty> properties)
        {
            using (DirectoryEntry newParent = new DirectoryEntry(DistinguishedName, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
            {
                newParent.UsePropertyCache = false;
                // With the parent's property cache off, Children.Add works on the live container.
                DirectoryEntry childEntry = newParent.Children.Add(string.Format("{0}={1}", dn, name), schemaClassName);
                childEntry.CommitChanges();

                SetProperties(properties, childEntry);

                newParent.Close();
            }
        }

        /// <summary>
        /// Creates the child under a given parent and returns a new entry for it, bound with the
        /// helper's credentials. The caller owns and must close that entry.
        /// </summary>
        public virtual DirectoryEntry Create(string dn, string name, string schemaClassName, List<ActiveDirectoryProperty> properties, DirectoryEntry parentDirectoryEntry)
        {
            var pathString = string.Empty;
            // A second bind to the parent's path with the helper's credentials makes sure the
            // connection works before the child is added.
            using (DirectoryEntry container = new DirectoryEntry(parentDirectoryEntry.Path, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
            {
                //force call to LDAP
                container.RefreshCache();
                // Reading Name after RefreshCache forces the bind to happen here, so a connection
                // failure is raised before anything is created.
                var force = container.Name;

                // The child is added through the caller's parent entry, not through the container
                // bound above, and it is committed to the directory by CommitChanges below.
                using (DirectoryEntry newDirectoryEntry = parentDirectoryEntry.Children.Add(string.Format("{0}={1}", dn, name), schemaClassName))
                {
                    pathString = newDirectoryEntry.Path;
                    if (properties != null && properties.Count > 0)
                    {
                        SetProperties(properties, newDirectoryEntry);
                    }

                    newDirectoryEntry.CommitChanges();
                    container.CommitChanges();
                }
            }

            // Refreshing the caller's parent lets later reads of its children include the new
            // object.
            parentDirectoryEntry.RefreshCache(); //So when someone uses the reference again it will display new children
            parentDirectoryEntry.UsePropertyCache = true; // so all children from here will overwrite cache
            // A fresh bind by path is returned because the entry used for creation is disposed
            // when the using block ends.
            return new DirectoryEntry(pathString, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType);
        }

        /// <summary>
        /// Runs one DirectorySearcher from the current DistinguishedName and can check the number
        /// of results against expectedMatchCount. Null, "*" or empty skips the check, "0" requires
        /// no results and any other number requires exactly that count.
        /// </summary>
        public SearchResultCollection Find(string objectFilter, SearchScope searchScope, bool tombstoneSearch, int sizeLimit, string expectedMatchCount, string extendedSearchFilter)
        {
            SearchResultCollection sr;

            using (DirectoryEntry baseDE = new DirectoryEntry(this.DistinguishedName, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
            {
                String exceptionMessage = "Find objects in directory failed. Common causes are due to invalid CN, OU, DC, filter settings. Check provided With params.";

                DirectorySearcher search = new DirectorySearcher(baseDE);
                // Results are not cached in the searcher, so the collection can be read once.
                search.CacheResults = false; //Saves memory
                search.SearchScope = searchScope;

                string filter = string.Empty;

                // A tombstone search adds "(isDeleted=TRUE)" to the caller's filters.
                if (tombstoneSearch)
                {
                    filter += "(isDeleted=TRUE)";
                    SetTombstone(search, tombstoneSearch);
                }
                if (!string.IsNullOrEmpty(extendedSearchFilter))
                {
                    filter += extendedSearchFilter;
                }
                // The caller's filter gets a leading "&" when it lacks one, and the extra filters
                // follow it. For example, "(cn=Ann)" with a tombstone search gives
                // "(&(cn=Ann)(isDeleted=TRUE))".
                search.Filter = string.Format("({0}{1})", objectFilter.StartsWith("&") ? objectFilter : "&" + objectFilter, filter);

                //This was just the && without anything inside ())
                if (search.Filter == "(&)")
                {
                    // An empty objectFilter with no extra filters gives "(&)", which is turned
                    // into an empty filter so the searcher uses its default.
                    search.Filter = string.Empty;
                }

                // A sizeLimit of 0 or less leaves the searcher's own limit in place.
                if (sizeLimit > 0)
                {
                    search.SizeLimit = sizeLimit;
                }

                try
                {
                    // FindAll is called inside the using block, but the returned collection is
                    // still used after baseDE is disposed. The caller owns the collection and must
                    // dispose it.
                    sr = search.FindAll();
                }
                catch (DirectoryServicesCOMException exp)
                {
                    throw new Exception(exceptionMessage + "\r\n" + exp.ExtendedErrorMessage, exp);
                }
                catch (Exception e)
                {
                    throw new Exception(exceptionMessage, e);
                }

                try
                {
                    // This first parse only checks that expectedMatchCount is a number, so a bad
                    // value is reported before the count is compared.
                    if (expectedMatchCount != null && !(expectedMatchCount == "*" || expectedMatchCount == string.Empty))
                    {
                        int.Parse(expectedMatchCount);
                    }
                }
                catch (Exception)
                {
                    throw new Exception(string.Format("Batch Operation aborted. The batch parameter 'expectedMatchCount' = '{0}' is not a valid number.", expectedMatchCount, sr.Count));
                }

                if (expectedMatchCount != null && !(expectedMatchCount == "*" || expectedMatchCount == string.Empty))
                {
                    // With "0" any result aborts the operation. For example, a search that returns
                    // 2 results against "0" throws and reports both numbers.
                    if (int.Parse(expectedMatchCount) == 0)
                    {
                        if (sr != null && sr.Count > 0)
                        {
                            throw new Exception(string.Format("Batch Operation aborted. The batch parameter 'expectedMatchCount' = '{0}' and the number of records returned from query was = '{1}'.", expectedMatchCount, sr.Count));
                        }
                    }
                    else
                    {
                        if (sr == null)
                        {
                            throw new Exception(string.Format("Batch Operation aborted. The batch parameter 'expectedMatchCount' = '{0}' and the number of records returned from query was = '0'.", expectedMatchCount));
                        }
                        // Any other number must equal the result count exactly. For example, "3"
                        // against 2 results throws.
                        if (sr.Count != int.Parse(expectedMatchCount))
                        {
                            throw new Exception(string.Format("Batch Operation aborted. The batch parameter 'expectedMatchCount' = '{0}' and the number of records returned from query was = '{1}'.", expectedMatchCount, sr.Count));
                        }
                    }
                }
                baseDE.Close();
            }
            return sr;
        }

        /// <summary>
        /// Apart from Find because Mono's DirectorySearcher has no Tombstone and Mono refuses a
        /// whole method that names it: there, only a tombstone search ends at this call.
        /// </summary>
        private void SetTombstone(DirectorySearcher search, bool tombstone)
        {
            search.Tombstone = tombstone;
        }

        /// <summary>
        /// On Active Directory, group filters are added to the extra filter. Find is called with
        /// tombstone search off whatever tombstoneSearch says.
        /// </summary>
        public SearchResultCollection FindGroups(string searchFilter, SearchScope searchScope, bool tombstoneSearch, int sizeLimit, string expectedMatchCount, string extendedSearchFilter)
        {
            //http://msdn.microsoft.com/en-us/library/aa772141(v=vs.85).aspx
            if (this.IsActiveDirectory)
            {
                extendedSearchFilter += "(objectCategory=Group)(objectClass=group)";
            }
            // A null extendedSearchFilter becomes just the appended text when += runs.
            return this.Find(searchFilter, searchScope, false, sizeLimit, expectedMatchCount, extendedSearchFilter);
        }

        /// <summary>
        /// Restricts the search to organizational units, and like FindGroups it never turns on
        /// tombstone search.
        /// </summary>
        public SearchResultCollection FindOUs(string searchFilter, SearchScope searchScope, bool tombstoneSearch, int sizeLimit, string expectedMatchCount, string extendedSearchFilter)
        {
            //https://msdn.microsoft.com/en-us/library/aa772265(v=vs.85).aspx

            if (this.IsActiveDirectory)
            {
                // On Active Directory the OU filters are added only when the caller's filter names
                // neither objectCategory nor objectClass, so a caller's own class filter is not
                // narrowed further.
                if (searchFilter.ToLower().IndexOf("objectcategory") == -1 && searchFilter.ToLower().IndexOf("objectclass") == -1)
                {
                    extendedSearchFilter += "(objectCategory=organizationalUnit)(objectClass=OrganizationalUnit)";
                }
            }
            else
            {
                // Outside Active Directory only the objectClass filter is added, whatever the
                // caller's filter says.
                extendedSearchFilter += "(objectClass=OrganizationalUnit)";
            }

            return this.Find(searchFilter, searchScope, false, sizeLimit, expectedMatchCount, extendedSearchFilter);
        }

        /// <summary>
        /// Formats a date as directory generalized time, "yyyyMMddHHmmss.0Z", using the clock
        /// fields as given. The date is not converted to UTC, yet the "Z" suffix is written in
        /// every case.
        /// </summary>
        public string ToADDateString(DateTime date)
        {

            var yyyy = string.Format("{0:yyyy}", date);
            var MM = string.Format("{0:MM}", date);
            var dd = string.Format("{0:dd}", date);
            // HH is the 24-hour field, so afternoon hours do not collide with morning ones.
            var hh = string.Format("{0:HH}", date);
            var mm = string.Format("{0:mm}", date);
            var ss = string.Format("{0:ss}", date);

            return string.Format("{0}{1}{2}{3}{4}{5}.0Z", yyyy, MM, dd, hh, mm, ss);
        }

        /// <summary>
        /// Deletes the child "dn=name" under the current ou and dc parts. cnPart stays set to it
        /// afterwards.
        /// </summary>
        public void Delete(string dn, string name)
        {
            this.cnPart = string.Format("{0}={1}", dn, name);
            using (DirectoryEntry childEntry = new DirectoryEntry(this.DistinguishedName, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
            {
                if (childEntry != null)
                {
                    // Removal goes through the parent's Children collection, followed by a commit
                    // and a refresh so the parent's view of its children is current.
                    using (DirectoryEntry parentEntry = childEntry.Parent)
                    {
                        parentEntry.Children.Remove(childEntry);
                        parentEntry.CommitChanges();
                        parentEntry.RefreshCache();
                        parentEntry.Close();
                    }

                    childEntry.Close();
                }
            }
        }

        /// <summary>
        /// Deletes an entry that is already bound and then closes it. A null entry is ignored.
        /// </summary>
        public void Delete(DirectoryEntry directoryEntry)
        {
            if (directoryEntry != null)
            {
                using (DirectoryEntry parentEntry = directoryEntry.Parent)
                {
                    parentEntry.Children.Remove(directoryEntry);
                    parentEntry.CommitChanges();
                    parentEntry.RefreshCache();
                    parentEntry.Close();
                }

                directoryEntry.Close();
            }
        }

        /// <summary>
        /// Moves source into destination after binding both again by path with the helper's
        /// credentials, so the caller's own entries are not changed.
        /// </summary>
        public void Move(DirectoryEntry source, DirectoryEntry destination)
        {
            using (DirectoryEntry childEntry = new DirectoryEntry(source.Path, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
            {
                if (childEntry != null)
                {
                    using (DirectoryEntry parentEntry = new DirectoryEntry(destination.Path, this.ConnectionInfo.UserName, this.ConnectionInfo.Password, this.ConnectionInfo.AuthenticationType))
                    {
                        // MoveTo changes the object's parent container and keeps its relative
                        // name.
                        childEntry.MoveTo(parentEntry);
                        childEntry.CommitChanges();
                        parentEntry.CommitChanges();
                    }
                }
                childEntry.Close();
            }
        }

        #region Advanced Get

        /// <summary>
        /// Loads the schema from the server named in ConnectionInfo through a DirectoryServer
        /// context.
        /// </summary>
        public ActiveDirectorySchema GetActiveDirectorySchema()
        {
            return ActiveDirectorySchema.GetSchema(this.GetDirectoryContext());
        }

        /// <summary>
        /// Builds a DirectoryServer context for "server:port", with port 0 taken as 389.
        /// Credentials are passed only when a user name is set.
        /// </summary>
        private DirectoryContext GetDirectoryContext()
        {
            DirectoryContext context = null;
            // With no user name, the context uses the credentials of the calling process.
            if (string.IsNullOrEmpty(this.ConnectionInfo.UserName))
            {
                context = new DirectoryContext(DirectoryContextType.DirectoryServer, string.Format("{0}:{1}", this.ConnectionInfo.DSAServer, this.ConnectionInfo.DSAServerPort != 0 ? this.ConnectionInfo.DSAServerPort : 389));
            }
            else
            {
                context = new DirectoryContext(DirectoryContextType.DirectoryServer, string.Format("{0}:{1}", this.ConnectionInfo.DSAServer, this.ConnectionInfo.DSAServerPort != 0 ? this.ConnectionInfo.DSAServerPort : 389), this.ConnectionInfo.UserName, this.ConnectionInfo.Password);
            }

            return context;
        }

        /// <summary>
        /// Returns the mandatory or optional attributes of a schema class. Any other enum value
        /// gives null.
        /// </summary>
        public ActiveDirectorySchemaPropertyCollection GetActiveDirectorySchemaProperties(ActiveDirectorySchema schema, SCHEMA_PROPERTIES_ENUM propertiesToReturn, string className)
        {
            ActiveDirectorySchemaPropertyCollection properties = null;

            try
            {
                // An unknown class name raises ArgumentException, and the catch below wraps it
                // like every other failure, with the class name in the message.
                var schemaClass = schema.FindClass(className);
                if (schemaClass == null)
                {
                    throw new ArgumentException(string.Format("Provided class name '{0}' does not exist in current schema.", className));
                }

                switch (propertiesToReturn)
                {
                    case SCHEMA_PROPERTIES_ENUM.Mandatory:
                        properties = schemaClass.MandatoryProperties;
                        break;

                    case SCHEMA_PROPERTIES_ENUM.Optional:
                        properties = schemaClass.OptionalProperties;
                        break;
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Failed to get properties for schema '{0}'.", className), e);
            }
            return properties;
        }

        /// <summary>
        /// Lists the domains of the forest that the configured server belongs to, and wraps any
        /// failure in one message about network or security causes.
        /// </summary>
        public DomainCollection DomainsInForest()
        {
            try
            {
                // The "No forest found." exception is also caught by the catch below and replaced
                // with the general message.
                Forest forest = Forest.GetForest(this.GetDirectoryContext());
                if (forest != null)
                {
                    return forest.Domains;
                }
                throw new Exception("No forest found.");
            }
            catch (Exception e)
            {
                throw new Exception("Failed to query LDAP catalog for domains in the forest. Network or security related isssues are common causes for this failure.", e);
            }
        }

        /// <summary>
        /// Loads the schema again on every call and then returns all of its classes.
        /// </summary>
        public ReadOnlyActiveDirectorySchemaClassCollection GetAllSchemaClasses()
        {
            return this.GetActiveDirectorySchema().FindAllClasses();
        }

        #endregion Advanced Get

        /// <summary>
        /// ouPart and DistinguishedName both pass their values through this method.
        /// </summary>
        public string EscapeADStrings(string s)
        {
            // The input is returned exactly as given.
            return s;
        }

        #region LDAP Query search utility

        /// <summary>
        ///  Retrieves an INT64 value from the specified Entry/Attribute using a search
        ///  filter
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="attr"></param>
        /// <returns></returns>
        private Int64 GetInt64(DirectoryEntry entry, string attr)
        {
            // The filter "(attr=*)" with a base-scope search reads the attribute from this one
            // entry only, and only when it has a value.
            String filter = string.Format("({0}=*)", attr);
            String[] attrs = new String[] { attr };

            // Only the requested attribute is loaded into the search result.
            DirectorySearcher searcher = new DirectorySearcher(entry, filter, attrs, SearchScope.Base);
            SearchResult result = searcher.FindOne();

            if (result != null && result.Properties.Contains(attr))
            {
                // The value is cast straight to Int64, so an attribute of another type throws
                // InvalidCastException.
                return (Int64)result.Properties[attr][0];
            }
            return -1; // We always expect positive values, so this means FAILURE
        }

        #endregion LDAP Query search utility
    }
}
