using System;
using System.Collections.Generic;
using System.Globalization;

namespace CIG
{
    /// <summary>
    /// One in-app product as the web service describes it. The properties "identifier", "price"
    /// and "formatted_price" fill Identifier, Price and FormattedPrice; every other property is kept
    /// as text in CustomProperties (e.g. gold_value, cash_value, category).
    /// </summary>
    public class StoreProduct : IComparable<StoreProduct>
    {
        private const string IdentifierKey = "identifier";
        private const string PriceKey = "price";
        private const string FormattedPriceKey = "formatted_price";

        private string _formattedPrice;

        public StoreProduct(StoreProduct product)
        {
            Identifier = product.Identifier;
            Price = product.Price;
            _formattedPrice = product._formattedPrice;
            CustomProperties = new Dictionary<string, string>(product.CustomProperties);
        }

        public StoreProduct(Dictionary<string, object> properties)
        {
            CustomProperties = new Dictionary<string, string>();
            ReadProperties(properties);
        }

        public string Identifier { get; private set; }

        public decimal Price { get; private set; }

        /// <summary>
        /// The price as shown in the shop; without a "formatted_price" property, Price as text.
        /// </summary>
        public string FormattedPrice
        {
            get { return _formattedPrice ?? Price.ToString(CultureInfo.InvariantCulture); }
        }

        public Dictionary<string, string> CustomProperties { get; private set; }

        /// <summary>
        /// Takes in newer properties: each one given replaces the old value, the others stay.
        /// </summary>
        public virtual void Update(Dictionary<string, object> properties)
        {
            ReadProperties(properties);
        }

        /// <summary>
        /// Cheaper products come first.
        /// </summary>
        public int CompareTo(StoreProduct other)
        {
            return Price.CompareTo(other.Price);
        }

        private void ReadProperties(Dictionary<string, object> properties)
        {
            foreach (KeyValuePair<string, object> property in properties)
            {
                string text = Convert.ToString(property.Value, CultureInfo.InvariantCulture);
                switch (property.Key)
                {
                    case IdentifierKey:
                        Identifier = text;
                        break;
                    case PriceKey:
                        Price = Convert.ToDecimal(property.Value, CultureInfo.InvariantCulture);
                        break;
                    case FormattedPriceKey:
                        _formattedPrice = text;
                        break;
                    default:
                        CustomProperties[property.Key] = text;
                        break;
                }
            }
        }
    }
}
