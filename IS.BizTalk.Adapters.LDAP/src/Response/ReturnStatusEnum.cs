/*
 * NotExecuted is zero, the default for an unassigned status.
 */
namespace IS.BizTalk.Adapters.LDAP.Response
{
    public enum ReturnStatusEnum
    {
        NotExecuted = 0,
        Success = 1,
        Warning = 2,
        Failed = 3
    }
}
