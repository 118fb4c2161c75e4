// Stand-in for Unity IAP's StandardPurchasingModule (UnityEngine.Purchasing): the store module; every purchase answers unpaid unless a test approves it.
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule _instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return _instance ?? (_instance = new StandardPurchasingModule());
        }

        // For tests only: the next purchase of this product (by id or store id) succeeds and delivers a receipt
        // through ProcessPurchase, instead of failing with PaymentDeclined. The game itself never calls this.
        public static void TestApproveNextPurchase(string productId)
        {
            LocalStore.ApproveNextPurchase(productId);
        }
    }
}
