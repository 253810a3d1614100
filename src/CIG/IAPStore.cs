using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace CIG
{
    /// <summary>
    /// The in-app products the web service offers (CIGGameConstants.ServerUrl + "/products", a
    /// JSON array of objects), each made by the product factory from the properties the service
    /// sends. Nothing here charges: buying is the billing's part, and it answers unpaid.
    /// </summary>
    public class IAPStore<T> where T : StoreProduct
    {
        private readonly Func<Dictionary<string, object>, T> _productFactory;

        public IAPStore(CIGWebService webService, Func<Dictionary<string, object>, T> productFactory)
        {
            _productFactory = productFactory;
            Products = new List<T>();
        }

        /// <summary>
        /// The products loaded so far, cheapest first.
        /// </summary>
        public List<T> Products { get; private set; }

        /// <summary>
        /// Fetches the product list from the web service (run as a coroutine), unless it is
        /// already loaded and no reload is forced. A product already known is updated in place.
        /// If the service is away the list stays as it was.
        /// </summary>
        public IEnumerator LoadProducts(bool forceReload)
        {
            if (Products.Count > 0 && !forceReload)
            {
                yield break;
            }
            WWW request = new WWW(CIGGameConstants.ServerUrl + "/products");
            yield return request;
            if (request.error != null)
            {
                Debug.LogWarning("IAPStore: products not loaded (" + request.error + ").");
                yield break;
            }
            using (JsonDocument document = JsonDocument.Parse(request.text))
            {
                foreach (JsonElement element in document.RootElement.EnumerateArray())
                {
                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        properties[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
                    }
                    object identifier;
                    properties.TryGetValue("identifier", out identifier);
                    T product = Products.Find(p => Equals(p.Identifier, identifier));
                    if (product != null)
                    {
                        product.Update(properties);
                    }
                    else
                    {
                        Products.Add(_productFactory(properties));
                    }
                }
            }
            Products.Sort();
        }
    }
}
