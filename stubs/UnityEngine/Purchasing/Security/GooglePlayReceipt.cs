// Stand-in for Unity IAP's GooglePlayReceipt (UnityEngine.Purchasing.Security): the purchase data of a Google Play receipt.
using System;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// Holds one receipt's ids, token and date, set once by the constructor.
    /// </summary>
    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, string purchaseToken, DateTime purchaseTime)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseToken = purchaseToken;
            purchaseDate = purchaseTime;
        }

        public string productID { get; private set; }
        public string transactionID { get; private set; }
        public string purchaseToken { get; private set; }
        public DateTime purchaseDate { get; private set; }
    }
}
