/*
 * Shows one liquor pack as a small store card. When pressed, it plays the menu sound and opens a
 * SmallCardDialog set up with only this liquor data.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SoltaVex;

public class StoreLiquorCardDisplay : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI _nameText;
	[SerializeField] private Image _iconImage;
	[SerializeField] private TextMeshProUGUI _quantityText;
	[SerializeField] private TextMeshProUGUI _priceText;
	[SerializeField] private Color _nameTextColor = Color.black;

	private StoreLiquorCardData _cardData;

	public void Setup(StoreLiquorCardData cardData)
	{
		_cardData = cardData;

		_nameText.text = _cardData.displayName.GetLocalized().ToUpper();
		_nameText.color = _nameTextColor;
		_iconImage.sprite = _cardData.iconSprite;
		_quantityText.text = "x" + _cardData.liquorRewardQuantity;
		// The price is the raw double ToString, shown without number formatting.
		_priceText.text = _cardData.purchasePrice.ToString();
	}

	public void OnCardPressed()
	{
		AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
		ScreenManager.instance.ShowDialogAsync<SmallCardDialog>("SmallCardDialog", true, false, (dialog) => 
			{
				// Passing null hash-coin and time-skip data makes the dialog use its liquor
				// branch.
				dialog.Setup(_cardData, null, null);
			});
	}
}
