/*
 * Wraps a store product and works out its game currencies and its category from the product's
 * custom properties. Init rebuilds both from scratch after each constructor and after Update, so
 * values from an earlier property set never carry over. CompareTo keeps the base ordering and
 * breaks ties by comparing the ContainsApproximate("Gold") results of the two products.
 */
using System;
using System.Collections.Generic;

namespace CIG
{
    public class TROTOStoreProduct : StoreProduct, IComparable<TROTOStoreProduct>
    {
        public TROTOStoreProduct(StoreProduct product) : base(product)
        {
            this.Init();
        }

        public TROTOStoreProduct(Dictionary<string, object> properties) : base(properties)
        {
            this.Init();
        }

        public override void Update(Dictionary<string, object> props)
        {
            base.Update(props);
            // Init runs after base.Update, so it rebuilds the values from the properties as
            // base.Update leaves them.
            this.Init();
        }

        public CIGEnums.StoreProductCategory Category { get; private set; }

        public LanvoRix.Currencies Currencies { get; private set; }

        /// <summary>
        /// This is the same pair of categories that IAPShopProductConsumer accepts.
        /// </summary>
        public bool IsShopProduct
        {
            get
            {
                return this.Category == CIGEnums.StoreProductCategory.Shop || this.Category == CIGEnums.StoreProductCategory.ShopSale;
            }
        }

        public bool IsSale
        {
            get
            {
                return this.Category == CIGEnums.StoreProductCategory.ShopSale;
            }
        }

        public int CompareTo(TROTOStoreProduct other)
        {
            int num = base.CompareTo(other);
            if (num == 0)
            {
                return this.Currencies.ContainsApproximate("Gold").CompareTo(other.Currencies.ContainsApproximate("Gold"));
            }
            return num;
        }

        private void Init()
        {
            // Starting empty means a key removed by Update also drops its currency. Without this,
            // amounts would add up across repeated Init calls.
            this.Currencies = new LanvoRix.Currencies();
            string s;
            if (this.CustomProperties.TryGetValue("gold_value", out s))
            {
                long val;
                // A value that does not parse as a long, such as "12.5" or "abc", is skipped
                // without a log, so that currency stays out.
                if (long.TryParse(s, out val))
                {
                    this.Currencies += new LanvoRix.Currencies("Gold", val);
                }
            }
            if (this.CustomProperties.TryGetValue("cash_value", out s))
            {
                long val2;
                if (long.TryParse(s, out val2))
                {
                    this.Currencies += new LanvoRix.Currencies("Cash", val2);
                }
            }
            if (this.CustomProperties.TryGetValue("category", out s))
            {
                CIGEnums.StoreProductCategory category;
                // The lookup uses the dictionary's default comparer, which is case-sensitive:
                // "Shop" misses "shop", falls to Unknown and logs an error.
                if (TROTOStoreProduct.GameCategoryMapping.TryGetValue(s, out category))
                {
                    this.Category = category;
                }
                else
                {
                    this.Category = CIGEnums.StoreProductCategory.Unknown;
                    UnityEngine.Debug.LogErrorFormat("Missing mapping of GameCategory '{0}' for StoreProduct '{1}'", new object[]
                    {
                        s,
                        this.Identifier
                    });
                }
            }
            else
            {
                // A product with no category key also becomes Unknown, but without an error log.
                this.Category = CIGEnums.StoreProductCategory.Unknown;
            }
        }

        private const string GoldValueKey = "gold_value";

        private const string CashValueKey = "cash_value";

        private const string GameCategoryKey = "category";

        /// <summary>
        /// Only these two strings map to a category. Any other value becomes Unknown, which the
        /// shop consumer refuses.
        /// </summary>
        private static readonly Dictionary<string, CIGEnums.StoreProductCategory> GameCategoryMapping = new Dictionary<string, CIGEnums.StoreProductCategory>
        {
            {
                "shop",
                CIGEnums.StoreProductCategory.Shop
            },
            {
                "shopSale",
                CIGEnums.StoreProductCategory.ShopSale
            }
        };
    }
}
