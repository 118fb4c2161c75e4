/*
 * Base for store displays of a hash-coins pack. Setup fills the shared name, color and icon from
 * the card data, then passes the same data to the subclass through OnSetup. Subclasses must supply
 * OnScreenEnter and OnCardPressed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public abstract class StoreHashCoinDisplay : MonoBehaviour
{
	[SerializeField] protected TextMeshProUGUI _nameText;
	[SerializeField] protected Image _iconImage;
	[SerializeField] protected TextMeshProUGUI _priceText;
	[SerializeField] protected Image _buyButtonImage;
    [SerializeField] protected Color _nameTextColor = Color.black;

    protected HashCoinsCardData _cardData;

	public void Setup(HashCoinsCardData cardData)
	{
		_cardData = cardData;
		_nameText.text = _cardData.displayName.GetLocalized().ToUpper();
        _nameText.color = _nameTextColor;
		_iconImage.sprite = _cardData.displaySprite;
		// _cardData is already assigned when OnSetup runs, so a subclass can use either the field
		// or the argument.
		OnSetup(_cardData);
	}

	protected abstract void OnSetup(HashCoinsCardData cardData);
	public abstract void OnScreenEnter();
	public abstract void OnCardPressed();
}
