using System;
using System.Collections;
using System.Collections.Generic;

namespace CIG
{
    /// <summary>
    /// The in-app products the web service offers, each made by the product factory from the
    /// properties the service sends.
    /// </summary>
    public class IAPStore<T> where T : StoreProduct
    {
        private readonly CIGWebService _webService;
        private readonly Func<Dictionary<string, object>, T> _productFactory;

        public IAPStore(CIGWebService webService, Func<Dictionary<string, object>, T> productFactory)
        {
            _webService = webService;
            _productFactory = productFactory;
        }

        /// <summary>
        /// Fetches the product list from the web service (run as a coroutine).
        /// </summary>
        public IEnumerator LoadProducts(bool forceReload)
        {
            throw new NotImplementedException();
        }
    }
}
