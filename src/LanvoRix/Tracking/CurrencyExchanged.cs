namespace LanvoRix.Tracking
{
    /// <summary>
    /// A deal at the currency exchange office; the value is the gold paid.
    /// </summary>
    public class CurrencyExchanged : TrackingEvent
    {
        public CurrencyExchanged(long goldOut) : base("Currency exchange", "Exchanged", null, goldOut)
        {
        }
    }
}
