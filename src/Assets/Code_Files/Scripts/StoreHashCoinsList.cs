/*
 * Builds one display for each hash-coins card in the store configuration, choosing the prefab by
 * the card data's runtime type. Types with no prefab are skipped with a warning. OnScreenEnter
 * forwards to every created display, and Clear destroys the container's children and forgets them.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreHashCoinsList : MonoBehaviour
{
	[SerializeField] private Transform _hashCoinsCardContainer;

	private List<StoreHashCoinDisplay> _cards = new List<StoreHashCoinDisplay>();

	public void Setup()
	{
		foreach(HashCoinsCardData cardData in DataManager.instance.storeConfigurationData.hashCoinsCardList)
		{
			System.Type cardType = cardData.GetType();
			GameObject prefab = DataManager.instance.storeConfigurationData.GetHashCoinCardPrefabForType(cardType);

			if(prefab != null)
			{
				GameObject prefabGO = Instantiate(prefab);
				StoreHashCoinDisplay hashCoinDisplay = prefabGO.GetComponent<StoreHashCoinDisplay>();
				// The display is set up before it is parented. SetParent with false keeps the
				// prefab's local layout under the container.
				hashCoinDisplay.Setup(cardData);

				hashCoinDisplay.transform.SetParent(_hashCoinsCardContainer, false);

				_cards.Add(hashCoinDisplay);
			}
			else
			{
				Debug.LogWarningFormat("Could not find prefab for HashCoinsCardData of type {0}", cardType.Name);
			}
		}
	}

	public void OnScreenEnter()
	{
		foreach(StoreHashCoinDisplay display in _cards)
		{
			display.OnScreenEnter();
		}
	}

	public void Clear()
	{
		// Detaching before Destroy lowers childCount immediately, so the loop ends even though the
		// destroy is deferred to the end of the frame.
		while(_hashCoinsCardContainer.childCount > 0)
		{
			GameObject child = _hashCoinsCardContainer.GetChild(0).gameObject;
			child.transform.SetParent(null);
			Destroy(child);
		}
		_cards.Clear();
	}
}
