// Stand-in for the UnityEngine.Purchasing namespace (Unity IAP): three scripts import it but use none of its types,
// so this one internal placeholder only makes the namespace exist.
namespace UnityEngine.Purchasing
{
    internal static class PurchasingNamespace
    {
    }
}
