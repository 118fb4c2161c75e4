// Stand-in for Unity IAP's IPurchaseReceipt (UnityEngine.Purchasing.Security): one purchase a validated receipt holds.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }
}
