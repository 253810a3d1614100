namespace CIGEnums
{
    /// <summary>
    /// What an in-app product is for; TROTOStoreProduct reads it from the "category" property.
    /// </summary>
    public enum StoreProductCategory
    {
        Unknown,
        Shop,
        ShopSale
    }
}
