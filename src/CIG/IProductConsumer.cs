namespace CIG
{
    /// <summary>
    /// Gives the player what a bought product contains (see IAPShopProductConsumer.ConsumeProduct).
    /// </summary>
    public interface IProductConsumer
    {
    }
}
