// Stand-in for Unity IAP's ConfigurationBuilder (UnityEngine.Purchasing): collects the products the game registers before initialising.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public IEnumerable<ProductDefinition> products
        {
            get { return _products; }
        }

        // A product registered twice keeps its first definition, as the store does.
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            foreach (ProductDefinition product in _products)
            {
                if (product.id == id)
                {
                    return this;
                }
            }

            _products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }
}
