/*
 * Fills a container with up to three store card displays, one for each filled store-state slot,
 * choosing each prefab by the card's upgradeable type. Setup rebuilds the list and then subscribes
 * to liquor and card change events. Clear destroys every child of the container, empties the list
 * and unsubscribes, and Refresh calls Clear first, so calling Setup again does not stack handlers.
 * Pressing a card opens a StoreCardDialog for it, and both change handlers return early while the
 * list is inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreCardList : MonoBehaviour
{
	[SerializeField] private Transform _cardContainer;
	/// <summary>
	/// Maps each UpgradeableType to a prefab. AddCard takes the first entry whose type matches.
	/// </summary>
	[SerializeField] private List<CardDisplayPrefab> _cardPrefabs = new List<CardDisplayPrefab>();

    /// <summary>
    /// Displays created by AddCard, in slot order. The list is emptied in Clear together with the
    /// container's children.
    /// </summary>
    private List<IStoreCardDisplay> _items = new List<IStoreCardDisplay>();

	public void Setup()
	{
		Refresh();

		UserData.current.onLiquorsChanged += HandleLiquorChanged;
		UserData.current.cards.onCardsChanged += HandleCardsChanged;
	}

	public void Clear()
	{
		// Each child is detached before Destroy, so childCount drops at once even though Destroy
		// only takes effect at the end of the frame. Without SetParent(null), GetChild(0) would
		// keep returning the same child and this loop would not end.
		while(_cardContainer.childCount > 0)
		{
			Transform childTransform = _cardContainer.GetChild(0);
			if(childTransform != null)
			{
				IStoreCardDisplay cardDisplay = childTransform.GetComponent<IStoreCardDisplay>();
				if(cardDisplay != null)
				{
					cardDisplay.Cleanup();
				}

				childTransform.transform.SetParent(null);
				Destroy(childTransform.gameObject);
			}
		}

		_items.Clear();

		UserData.current.onLiquorsChanged -= HandleLiquorChanged;
		UserData.current.cards.onCardsChanged -= HandleCardsChanged;
	}

	public void OnScreenEnter()
	{
		HandleCardsChanged();
		UpdateNotifications();
	}

	/// <summary>
	/// Turns the affordable notification off on every display. No balance is checked here.
	/// </summary>
	public void UpdateNotifications()
	{
		foreach(IStoreCardDisplay item in _items)
		{
			item.SetAffordableNotificationState(false);
		}
	}

	private void Refresh()
	{
		Clear();

        // Slots are checked in order 1, 2, 3. A slot is skipped when it is empty or when its card
        // data gives no upgradeable for the current user.
        if(UserData.current.storeState.slot1CardData != null)
        {
            IUpgradeable slot1_upgradeable = UserData.current.GetCardUpgradeableFromCardData(UserData.current.storeState.slot1CardData);
            if(slot1_upgradeable != null)
            {
				AddCard(slot1_upgradeable);
			}
		}

		if(UserData.current.storeState.slot2CardData != null)
		{
			IUpgradeable slot2_upgradeable = UserData.current.GetCardUpgradeableFromCardData(UserData.current.storeState.slot2CardData);
			if(slot2_upgradeable != null)
			{
				AddCard(slot2_upgradeable);
			}
		}

		if(UserData.current.storeState.slot3CardData != null)
		{
			IUpgradeable slot3_upgradeable = UserData.current.GetCardUpgradeableFromCardData(UserData.current.storeState.slot3CardData);
			if(slot3_upgradeable != null)
			{
				AddCard(slot3_upgradeable);
			}
		}
	}

	private void AddCard(IUpgradeable upgradeable)
	{
		CardDisplayPrefab prefab = _cardPrefabs.Find(match => match.upgradeableType == upgradeable.GetUpgradeableType());

		if(prefab != null)
		{
			// worldPositionStays is false, so the instance keeps the prefab's local layout under
			// the container.
			GameObject prefabObject = Instantiate(prefab.prefab);
			prefabObject.transform.SetParent(_cardContainer, false);

			IStoreCardDisplay cardDisplay = prefabObject.GetComponent<IStoreCardDisplay>();
			_items.Add(cardDisplay);

			ICardDisplayData cardDisplayData = DataManager.instance.GetCardDisplayDataForUpgradeable(upgradeable);

			cardDisplay.Setup(cardDisplayData);
			// When pressed, the display passes its IUpgradeable back to HandleCardPressed.
			cardDisplay.SetCardPressedListener(HandleCardPressed);
		}
		else
		{
			Debug.LogWarningFormat("Unable to find CardDisplayPrefab for UpgradeableType {0}!", upgradeable.GetUpgradeableType());
		}
	}

	private void HandleCardPressed(IUpgradeable cardUpgradeable)
	{
		ScreenManager.instance.ShowDialogAsync<StoreCardDialog>("Store Card Dialog", true, false, (dialog) => 
		{
			dialog.Setup(cardUpgradeable);
		});
	}

	private void HandleLiquorChanged(UserData user, double value)
	{
		// Changes made while the list is inactive are skipped here. OnScreenEnter refreshes the
		// cards and notifications when the screen is shown again.
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		UpdateNotifications();
	}

	private void HandleCardsChanged()
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		foreach(IStoreCardDisplay item in _items)
		{
			item.Refresh();
		}
	}

	/// <summary>
	/// Editor-serialized pair stored in _cardPrefabs. The type defaults to Character.
	/// </summary>
	[System.Serializable]
	private class CardDisplayPrefab
	{
		[SerializeField] private UpgradeableType _upgradeableType = UpgradeableType.Character;
		[SerializeField] private GameObject _prefab;

		public UpgradeableType upgradeableType
		{
			get
			{
				return _upgradeableType;
			}
		}

		public GameObject prefab
		{
			get
			{
				return _prefab;
			}
		}
	}
}
