/*
 * Data holder for one batch request: transaction and error options, an identifier, and one
 * optional section per directory object kind, including the AD section whose Execute runs the
 * forest queries.
 */
using System;
using System.Transactions;
using Primer.Common.ActiveDirectory;
using IS.BizTalk.Adapters.LDAP.Response;

namespace IS.BizTalk.Adapters.LDAP
{
    public class Batch
    {
        public System.Transactions.TransactionScopeOption transactionScopeOption { get; set; }
        public bool continueOnError { get; set; }
        public System.Guid guid { get; set; }
        public User User { get; set; }
        public Group Group { get; set; }
        public OrganizationalUnit OrganizationalUnit { get; set; }
        public Schema Schema { get; set; }
        public AD AD { get; set; }
    }   
}
