// Stand-in for BizTalk Server's design-time adapter API (Microsoft.BizTalk.Adapter.Framework):
// the members that LDAPAdapterMgmt implements and uses, written from its callers.
using System;
using Microsoft.BizTalk.Component.Interop;

namespace Microsoft.BizTalk.Adapter.Framework
{
    /// <summary>
    /// The configuration contexts BizTalk asks an adapter about.
    /// </summary>
    public enum ConfigType
    {
        ReceiveLocation,
        TransmitLocation,
        ReceiveHandler,
        TransmitHandler
    }

    /// <summary>
    /// What a wizard step tells BizTalk to do next.
    /// </summary>
    public enum Result
    {
        Continue
    }

    public interface IAdapterInfo
    {
        string GetHelpString(ConfigType configType);
    }

    public interface IAdapterConfig
    {
        string GetConfigSchema(ConfigType configType);
        Result GetSchema(string uri, string namespaceName, out string fileLocation);
    }

    public interface IStaticAdapterConfig : IAdapterConfig
    {
        string GetServiceOrganization(IPropertyBag endPointConfiguration, string nodeIdentifier);
        string[] GetServiceDescription(string[] wsdlReferences);
    }

    public interface IAdapterConfigValidation
    {
        string ValidateConfiguration(ConfigType configType, string configuration);
    }

    /// <summary>
    /// Thrown when a configuration value is refused.
    /// </summary>
    public class InvalidValueException : Exception
    {
        public InvalidValueException(string message)
            : base(message)
        {
        }
    }
}
