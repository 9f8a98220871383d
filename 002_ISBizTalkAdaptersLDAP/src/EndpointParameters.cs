namespace IS.BizTalk.Adapters.LDAP
{
    /// <summary>
    /// What an endpoint is opened for: the outbound location of its send port.
    /// </summary>
    public class EndpointParameters
    {
        public EndpointParameters(string outboundLocation)
        {
            this.OutboundLocation = outboundLocation;
        }

        public string OutboundLocation { get; private set; }
    }
}
