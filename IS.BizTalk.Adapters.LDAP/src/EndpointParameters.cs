namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// What an endpoint is opened for: the outbound location of its send port, which is not kept.
    /// </summary>
    public class EndpointParameters
    {
        public EndpointParameters(string outboundLocation)
        {
        }
    }
}
