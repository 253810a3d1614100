using UnityEngine;

namespace CIG
{
    /// <summary>
    /// Runs purchases of the store's products.
    /// </summary>
    public class PurchaseHandler : MonoBehaviour
    {
        private IAPStore<TROTOStoreProduct> _store;

        public void Init(IAPStore<TROTOStoreProduct> store)
        {
            _store = store;
        }
    }
}
