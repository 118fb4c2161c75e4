// Stand-in for Unity IAP's IExtensionProvider (UnityEngine.Purchasing): the store-specific extensions; there are none here.
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
    }
}
