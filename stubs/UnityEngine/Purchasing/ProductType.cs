// Stand-in for Unity IAP's ProductType (UnityEngine.Purchasing): how a store product is consumed.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2
    }
}
