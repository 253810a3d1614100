/*
 * Gives the player the currencies of a bought shop or shop-sale product through the game state,
 * and lets listeners hear of a consumed product through a separate event call. ConsumeProduct
 * returns true only after the currencies were given. Otherwise it returns false and gives nothing.
 */
using IXBERO.Core;
using UnityEngine;
using UnityEngine.Purchasing;

namespace CIG
{
    public class IAPShopProductConsumer : IProductConsumer
    {
        public delegate void ProductConsumedEventHandler(TROTOStoreProduct product);
        public event ProductConsumedEventHandler ProductConsumedEvent;

        public bool ConsumeProduct(TROTOStoreProduct product)
        {
            switch (product.Category)
            {
                case CIGEnums.StoreProductCategory.Shop:
                case CIGEnums.StoreProductCategory.ShopSale:
                    if (SingletonMonobehaviour<CIGGameState>.IsAvailable)
                    {
                        SingletonMonobehaviour<CIGGameState>.Instance.GiveCurrencies(product.Currencies);
                    }
                    else
                    {
                        // With no game state instance there is nothing to credit, so the product
                        // counts as not consumed.
                        return false;
                    }
                break;
                // Unknown and any unmapped category end up here.
                default:
                    Debug.LogErrorFormat("Missing product consumer for product category '{0}'", new object[]{product.Category});
                    return false;
            }
            
            return true;
        }

        public void FireProductConsumedEvent(TROTOStoreProduct product)
        {
            if (this.ProductConsumedEvent != null)
            {
                this.ProductConsumedEvent(product);
            }
        }
    }
}
