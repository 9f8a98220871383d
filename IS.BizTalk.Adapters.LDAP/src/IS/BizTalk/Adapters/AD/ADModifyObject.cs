/*
 * Abstract base that adds a public list of Modification entries to ActiveDirectoryHelper and
 * passes the ConnectionInfo on to the base constructor.
 */
using System.Collections.Generic;
using Primer.Common.ActiveDirectory;

namespace IS.BizTalk.Adapters.AD
{
    public abstract class ADModifyObject : ActiveDirectoryHelper
    {
        public List<Modification> Modifications;

        protected ADModifyObject(ConnectionInfo connectionInfo) : base(connectionInfo)
        {
        }
    }
}
