/*
 * Builds the character card list: one card per CharacterData entry, using the owned-card prefab
 * when the player has the character, otherwise the unlocked or locked prefab depending on the
 * current season. Every created card is kept in _cardDisplays, which Clear, OnScreenEnter,
 * GetCardItemFromCharacter and UpdateNotifications work over. Setup appends without clearing, so
 * Clear must run before rebuilding. Only owned cards get the press callback and the new-character
 * badge.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SoltaVex.Core;

public class CharacterScreenList : MonoBehaviour
{
	[SerializeField] private Transform _characterContainer;
	[SerializeField] private GameObject _characterCardPrefab;
	[SerializeField] private GameObject _lockedCharacterCardPrefab;
	[SerializeField] private GameObject _unlockedThisSeasonCardPrefab;

    private List<ICardDisplay> _cardDisplays = new List<ICardDisplay>();

    public void Setup(Action<Character> onPressCallback, IEnumerable<CharacterData> characterData)
    {
		_characterContainer.gameObject.SetActive(true);

        foreach(CharacterData characterDataItem in characterData) {
            int currentSeason = UserData.current.seasonIndex;
            Character character = UserData.current.GetCharacterFromCharacterData(characterDataItem);

            GameObject cardPrefab = null;

			// Ownership is tested first; e.g. unlockSeason 2 at season 3 gets the
			// unlocked-this-season prefab, while at season 1 it gets the locked one.
			if(character != null) {
                cardPrefab = _characterCardPrefab;
			} else if(characterDataItem.unlockSeason <= currentSeason) {
                cardPrefab = _unlockedThisSeasonCardPrefab;
            } else {
                cardPrefab = _lockedCharacterCardPrefab;
            }

            if(cardPrefab != null) {
				GameObject cardGo = Instantiate(cardPrefab);
				// Each prefab needs an ICardDisplay component, and the owned prefab a
				// CharacterCardDisplay for the cast below.
				ICardDisplay cardItem = cardGo.GetComponent<ICardDisplay>();
                cardItem.Setup(characterDataItem);
                _cardDisplays.Add(cardItem);
                // Passing false keeps the card's local layout values instead of preserving its
                // world position.
                cardGo.transform.SetParent(_characterContainer, false);

				if(character != null) {
                    (cardItem as CharacterCardDisplay).SetCardPressedListener(onPressCallback);
                    if (BadgeNotificationService.instance.IsNewCharacter(character))
                    {
                        cardItem.SetNewNotificationState(true);
                    }
                    else
                    {
                        cardItem.SetNewNotificationState(false);
                    }
                }

                AssetManager.Instance.LinkImageShaders(cardGo);
			}
		}
    }

    public void Clear() {
        // Each card is cleaned up, then detached so it leaves the container at once, since Destroy
        // only completes at the end of the frame.
        foreach(ICardDisplay card in _cardDisplays) {
            card.Cleanup();
            card.transform.SetParent(null);
            Destroy(card.gameObject);
    	}
        _cardDisplays.Clear();
    }

    public void OnScreenEnter() {
        for(var i = 0; i < _cardDisplays.Count; i++) {
            _cardDisplays[i].OnScreenEnter();
        }
    }

    /// <summary>
    /// Returns the first card whose character is the same reference, or null for a null character
    /// or no match.
    /// </summary>
    public CharacterCardDisplay GetCardItemFromCharacter(Character character) {
        if(character == null) {
            return null;
        }

        foreach(ICardDisplay card in _cardDisplays) {
            var characterCard = card as CharacterCardDisplay;

            if(characterCard != null && characterCard.character == character) {
                return characterCard;
            }
        }

        return null;
    }

    public void UpdateNotifications() {
        foreach(ICardDisplay cardDisplay in _cardDisplays) {
            var characterCard = cardDisplay as CharacterCardDisplay;

            if(characterCard != null && characterCard.character != null) {
                int cardsOwned = characterCard.character.GetNumberOfOwnedCards();
                UpgradeCosts upgradeCosts = characterCard.character.GetUpgradeCosts();
                // The badge needs cards, liquor and cash all to suffice; a null UpgradeCosts, as
                // at max level, makes all three false.
                bool hasEnoughCards = upgradeCosts != null && cardsOwned >= upgradeCosts.cards;
                bool hasEnoughLiquor = upgradeCosts != null && UserData.current.liquors >= upgradeCosts.liquor;
                bool hasEnoughCash = upgradeCosts != null && UserData.current.cash >= upgradeCosts.cash;
                bool showUpgradeNotification = hasEnoughCards && hasEnoughLiquor && hasEnoughCash;
                cardDisplay.SetAffordableNotificationState(showUpgradeNotification);
            }
        }
    }
}
