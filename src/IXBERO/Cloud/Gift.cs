/*
 * Holds one gift, an amount of a currency from a named sender, and converts it to and from a
 * string-keyed dictionary. ToStorage writes the four fields under fixed keys and FromStorage reads
 * the same keys back, so a key renamed in one method must be renamed in the other.
 */
using System.Collections.Generic;
using IXBERO.Cloud.Extensions;
using IXBERO.Storage;

namespace IXBERO.Cloud
{
    /// <summary>
    /// An amount of a currency sent by a named friend, identified by GiftId.
    /// </summary>
    public class Gift : IGift, IStorable
    {
        private string _senderName;
        private string _currency;
        private long _amount;

        public Gift(string giftId, string senderName, string currency, long amount)
        {
            GiftId = giftId;
            _senderName = senderName;
            _currency = currency;
            _amount = amount;
        }

        public string GiftId { get; private set; }

        public void FromStorage(IDictionary<string, object> dict)
        {
            // Each string is read with a null default and an as cast, so a stored value that is
            // not a string also becomes null. The amount is read with a default of 0.
            GiftId = dict.Get("giftId", null) as string;
            _senderName = dict.Get("senderName", null) as string;
            _currency = dict.Get("currency", null) as string;
            _amount = dict.GetLong("amount", 0);
        }

        public IDictionary<string, object> ToStorage()
        {
            return new Dictionary<string, object>()
            {
                { "giftId", GiftId },
                { "senderName", _senderName },
                { "currency", _currency },
                { "amount", _amount }
            };
        }
    }
}
