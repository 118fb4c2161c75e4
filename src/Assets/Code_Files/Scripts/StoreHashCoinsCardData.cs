/*
 * A hash-coins store pack asset. Its price comes from the store product named by
 * _storeProductName, and its reward quantity depends on the player's A/B test group.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Purchasing;

[CreateAssetMenu]
public class StoreHashCoinsCardData : HashCoinsCardData, IStoreCurrencyCardData
{
	/// <summary>
	/// FormerlySerializedAs loads values saved under the old field name into the A quantity.
	/// </summary>
	[FormerlySerializedAs("_hashCoinsRewardQuantity")] [SerializeField] private int _hashCoinsRewardQuantityA = 0;
	[SerializeField] private int _hashCoinsRewardQuantityB = 0;
	[SerializeField] private string _storeProductName = string.Empty;

	public override double purchasePrice
	{
		get
		{
			// Converts the product's localized decimal price to double. The price is 0 when no
			// product matches the name.
			Product product = StoreService.instance.GetProductByName(_storeProductName);
			if(product != null)
			{
				return System.Convert.ToDouble(product.metadata.localizedPrice);
			}
			else
			{
				return 0;
			}
		}
	}

	//ABTesting --> quantity of HashCoins changed based on A/B testGroup
	public override double rewardQuantity
	{
		get
		{
			string testGroup = UserData.current.hashCoinsTestGroup;
			if (string.IsNullOrEmpty(testGroup) || testGroup == "A") //default to A
			{
				return _hashCoinsRewardQuantityA;
			}

			// Any group other than empty or exactly "A" gets the B quantity. For example, both "B"
			// and "a" return _hashCoinsRewardQuantityB.
			return _hashCoinsRewardQuantityB;
		}
	}

	public override string storeProductName
	{
		get
		{
			return _storeProductName;
		}
	}    
}
