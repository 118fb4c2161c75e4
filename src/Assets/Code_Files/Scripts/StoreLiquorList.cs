/*
 * Creates one small card display for each liquor card in the store configuration, all from the
 * same prefab, and keeps them until Clear destroys the container's children. OnScreenEnter does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreLiquorList : MonoBehaviour
{
	[SerializeField] private GameObject _smallCardPrefab;
	[SerializeField] private Transform _liquorCardContainer;

	private List<StoreLiquorCardDisplay> _cards = new List<StoreLiquorCardDisplay>();
	public void Setup()
	{
		foreach(StoreLiquorCardData cardData in DataManager.instance.storeConfigurationData.liquorCardList)
		{
			StoreLiquorCardDisplay display = Instantiate(_smallCardPrefab).GetComponent<StoreLiquorCardDisplay>();
			display.Setup(cardData);

			// worldPositionStays is false, so each card keeps the prefab's local layout under the
			// container.
			display.transform.SetParent(_liquorCardContainer, false);

			_cards.Add(display);
		}
	}

	public void OnScreenEnter()
	{
	}

	public void Clear()
	{
		// Detaching each child first lowers childCount at once, because Destroy is deferred to the
		// end of the frame.
		while(_liquorCardContainer.childCount > 0)
		{
			GameObject child = _liquorCardContainer.GetChild(0).gameObject;
			child.transform.SetParent(null);
			Destroy(child);
		}
		_cards.Clear();		
	}
}
