/*
 * Menu-creatable coin card asset that reports zero price, zero reward and an empty store product
 * name.
 */
using UnityEngine;

[CreateAssetMenu]
public class OfferwallHashCoinsCardData : HashCoinsCardData
{
    public override double purchasePrice { get { return 0.0d; } }
    public override double rewardQuantity { get { return 0.0d; } }
    public override string storeProductName { get { return string.Empty; } }
}
