using UnityEngine;

namespace CIG
{
    /// <summary>
    /// Runs purchases of the store's products.
    /// </summary>
    public class PurchaseHandler : MonoBehaviour
    {
    }
}
