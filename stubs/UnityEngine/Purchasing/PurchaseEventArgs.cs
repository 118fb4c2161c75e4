// Stand-in for Unity IAP's PurchaseEventArgs (UnityEngine.Purchasing): the product a successful purchase delivers.
namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
