namespace LanvoRix.Tracking
{
    /// <summary>
    /// A tap on a sale notification; the label is the kind of sale.
    /// </summary>
    public class SaleNotificationClick : TrackingEvent
    {
        public enum SaleTypes
        {
            CashSale
        }

        public SaleNotificationClick(SaleTypes saleType) : base("Sale notification", "Click", saleType.ToString())
        {
        }
    }
}
