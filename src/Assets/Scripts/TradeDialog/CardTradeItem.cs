/*
 * Fills one trade-dialog row for a card. Setup chooses what the card item shows in priority order:
 * the user's owned Character for the card type, then the user's owned Business, then the static
 * CharacterData from DataManager. It then writes the quantity. For reward views it hides the "you
 * have" bar and label; otherwise it only sets the label's localized text.
 */
using TMPro;
using UnityEngine;

public class CardTradeItem : MonoBehaviour
{
    [SerializeField]
    private CardListItem _cardItem = null;

    [SerializeField]
    private TextMeshProUGUI _givesAmount = null;

    [SerializeField]
    private TextMeshProUGUI _youHaveLabel = null;

    [SerializeField]
    private GameObject _youHaveBar = null;

    public void Setup(CardData cardData, double amount, bool isRewardView = false)
    {
        //if the character definition exists in the user's data, set the _cardItem with it
        Character character = UserData.current.GetCharacterForCardType(cardData.cardType);
        if (character != null)
        {
            _cardItem.Setup(character, null);
        }
        else
        {
            Business business = UserData.current.GetBusinessForCardType(cardData.cardType);

            if (business != null)
            {
                _cardItem.Setup(business, null);
            }
            else
            {
                // Reached only when the user owns neither a character nor a business for this card
                // type.
                CharacterData characterData = DataManager.instance.GetCharacterDataFromCardType(cardData.cardType);
                _cardItem.Setup(characterData);
            }            
        }

        // F0 prints the double with no decimals, so an amount of 3 gives "x3" and 12.7 gives
        // "x13".
        _givesAmount.text = string.Format("x{0:F0}", amount);

        if (isRewardView)
        {
            _youHaveBar.SetActive(false);
            _youHaveLabel.gameObject.SetActive(false);
        }
        else
        {
            _youHaveLabel.text = UILocalizationSettings.main.tradeDialogYouHaveText.GetLocalized();
        }
    }
}
