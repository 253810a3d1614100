using System;
using IXBERO.Core;
using UnityEngine;
using UnityEngine.Purchasing;

namespace CIG
{
    /// <summary>
    /// Runs purchases of the store's products through the app store's billing. A paid product is
    /// given by the IAPShopProductConsumer and shown in the reward popup; an unpaid one is told
    /// in an info popup.
    /// </summary>
    public class PurchaseHandler : MonoBehaviour
    {
        private IAPStore<TROTOStoreProduct> _store;

        public void Init(IAPStore<TROTOStoreProduct> store)
        {
            _store = store;
        }

        /// <summary>
        /// Buys the product; the callback gets whether it was paid and given.
        /// </summary>
        public void Purchase(TROTOStoreProduct product, Action<bool> callback)
        {
            StoreBilling.Purchase(product.Identifier, paid =>
            {
                IAPShopProductConsumer consumer = SingletonMonobehaviour<CIGStoreManager>.Instance.IAPShopProductConsumer;
                bool given = paid && consumer.ConsumeProduct(product);
                if (given)
                {
                    consumer.FireProductConsumedEvent(product);
                    PopupManager.Instance.ShowReceiveRewardPopup(product.Currencies);
                }
                else
                {
                    PopupManager.Instance.ShowInfoPopup(Localization.Get("purchase_failed_title", true), Localization.Get("purchase_failed", true));
                }
                if (callback != null)
                {
                    callback(given);
                }
            });
        }
    }
}
