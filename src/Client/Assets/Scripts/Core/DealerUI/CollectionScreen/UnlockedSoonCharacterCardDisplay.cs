/*
 * A card display that only carries a CharacterData. Card data and rarity are read from that
 * character, and the other ICardDisplay methods do nothing.
 */
using UnityEngine;

public class UnlockedSoonCharacterCardDisplay : MonoBehaviour, ICardDisplay
{
    private	CharacterData _characterData;

    public	void Cleanup () {}
    public	CardData GetCardData () { return _characterData.upgradeCardData; }
    public	ItemRarity GetCardRarity () { return _characterData.characterRarity; }
    public	void OnScreenEnter () {}
    public	void Refresh () {}
    public	void SetAffordableNotificationState ( bool state ) {}
    public	void SetNewNotificationState ( bool state ) {}
    /// <summary>
    /// The `as` cast leaves the field null when the data is not a CharacterData.
    /// </summary>
    public	void Setup ( ICardDisplayData cardDisplayData ) { _characterData = cardDisplayData as CharacterData; }

    GameObject	ICardDisplay.gameObject { get { return this.gameObject; } }
    Transform	ICardDisplay.transform { get { return this.transform; } }
}
