namespace CIG
{
    /// <summary>
    /// Gives the player what a bought product contains (see IAPShopProductConsumer.ConsumeProduct).
    /// </summary>
    public interface IProductConsumer
    {
        /// <summary>
        /// False when the product was not given, e.g. a category it does not handle.
        /// </summary>
        bool ConsumeProduct(TROTOStoreProduct product);
    }
}
