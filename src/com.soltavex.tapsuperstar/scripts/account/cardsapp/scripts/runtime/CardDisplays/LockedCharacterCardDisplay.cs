/*
 * Shows a placeholder card for a character that is still locked, showing a localized "season"
 * label and the season in which it unlocks. Rarity and card data come from the stored
 * CharacterData. It supports visual duplication in the same way as the unlocked character card.
 */
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LockedCharacterCardDisplay : MonoBehaviour, ICardDisplay, IDuplicatable
{
    #region Fields

    [SerializeField] private TextMeshProUGUI _seasonText;
    [SerializeField] private TextMeshProUGUI _unlockSeasonText;

    #endregion

    #region Variables

    CharacterData _characterData;
    #endregion

    #region ICardDisplay

    public void Setup(ICardDisplayData cardDisplayData)
    {
        _characterData = cardDisplayData as CharacterData;
        _seasonText.text = Singleton<DataManager>.instance.uiLocalizationSettings.season.GetLocalized();
        // Adds one to the stored season before showing it, so a stored value of 0 is shown as "1".
        _unlockSeasonText.text = (_characterData.unlockSeason + 1).ToString();
    }

    public void Cleanup()
    {
    }

    public void Refresh()
    {
    }

    public void OnScreenEnter()
    {
    }

    public ItemRarity GetCardRarity()
    {
        return _characterData.characterRarity;
    }

    public CardData GetCardData()
    {
        return _characterData.upgradeCardData;
    }

    #endregion

    #region IDuplicatable

    public bool IsReadyToDuplicate()
    {
        return true;
    }

    /// <summary>
    /// The copy keeps the visuals, but its card component is removed; the removal happens at the
    /// end of the frame.
    /// </summary>
    public GameObject CreateVisualDuplicate()
    {
        var instance = GameObject.Instantiate(this.gameObject);
        var cardDisplay = instance.GetComponent<ICardDisplay>();
        GameObject.Destroy(cardDisplay as Component);

        return instance;
    }

    public void SetAffordableNotificationState(bool state)
    {
    }

    public void SetNewNotificationState(bool state)
    {
    }

    #endregion
}
