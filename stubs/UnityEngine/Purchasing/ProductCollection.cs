// Stand-in for Unity IAP's ProductCollection (UnityEngine.Purchasing): the products the store initialised with.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Holds an array copy of the given products; both lookups return the first match, or null.
    /// </summary>
    public class ProductCollection
    {
        private readonly Product[] _products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            _products = new List<Product>(products).ToArray();
        }

        public Product[] all
        {
            get { return _products; }
        }

        public Product WithID(string id)
        {
            foreach (Product product in _products)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }

            return null;
        }

        public Product WithStoreSpecificID(string id)
        {
            foreach (Product product in _products)
            {
                if (product.definition.storeSpecificId == id)
                {
                    return product;
                }
            }

            return null;
        }
    }
}
