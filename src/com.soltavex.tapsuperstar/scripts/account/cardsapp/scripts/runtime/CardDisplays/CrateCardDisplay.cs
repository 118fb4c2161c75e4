/*
 * Shows a crate as a card, with its name, a backing chosen by crate type and a chest icon from the
 * core configuration. Only Setup and GetCardRarity do any work; the rarity reported is the crate's
 * guaranteed rarity.
 */
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CrateCardDisplay : MonoBehaviour, ICardDisplay
{
    #region Fields

    [SerializeField] private TextMeshProUGUI _nameText;
    [SerializeField] private Image _cardBackingImage;
    [SerializeField] private Image _crateIcon;

    #endregion

    #region Variables

    private CrateData _crateData;
    #endregion

    #region ICardDisplay

    /// <summary>
    /// Non-crate data casts to null and the first lookup then throws. The extra true argument is
    /// passed through to the icon lookup unchanged.
    /// </summary>
    public void Setup(ICardDisplayData cardDisplayData)
    {
        _crateData = cardDisplayData as CrateData;
        _cardBackingImage.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetCardBackingForCrateType(_crateData.crateType);
        _nameText.text = _crateData.displayName;
        _crateIcon.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetChestIconForType(_crateData.chestArt, true);
    }

    public void Cleanup()
    {
    }

    public void Refresh()
    {
    }

    public void SetAffordableNotificationState(bool state)
    {
    }

    public void SetNewNotificationState(bool state)
    {
    }

    public void OnScreenEnter()
    {
    }

    /// <summary>
    /// Reads the data stored by Setup, so calling this before Setup throws.
    /// </summary>
    public ItemRarity GetCardRarity()
    {
        return _crateData.guaranteedRarity;
    }

    public CardData GetCardData()
    {
        throw new System.NotImplementedException();
    }

    #endregion
}
