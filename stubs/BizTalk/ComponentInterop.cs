// Stand-in for BizTalk Server's Microsoft.BizTalk.Component.Interop: the property bag
// that carries adapter configuration, and the interface through which an adapter is handed its
// handler configuration, written from their callers.
namespace Microsoft.BizTalk.Component.Interop
{
    public interface IPropertyBag
    {
        void Read(string propName, out object ptrVar, int errorLog);
    }

    public interface IPersistPropertyBag
    {
        void Load(IPropertyBag propertyBag, int errorLog);
    }
}
