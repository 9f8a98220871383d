// Stand-in for BizTalk Server's Microsoft.BizTalk.Component.Interop: the property bag
// that carries adapter configuration, written from its callers.
namespace Microsoft.BizTalk.Component.Interop
{
    public interface IPropertyBag
    {
        void Read(string propName, out object ptrVar, int errorLog);
        void Write(string propName, ref object ptrVar);
    }
}
