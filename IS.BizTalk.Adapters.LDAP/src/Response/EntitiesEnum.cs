/*
 * Directory entity kinds. Group is zero, so it is the default value.
 */
namespace IS.BizTalk.Adapters.LDAP.Response
{
    public enum EntitiesEnum
    {
        Group = 0,
        OrganizationalUnit = 1,
        AD = 2,
        Schema = 3,
        User = 4
    }
}
