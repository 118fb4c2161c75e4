/*
 * Sets the offerwall thank-you dialog's title, body and OK button text from the localization
 * settings when Setup is called.
 */
using UnityEngine;
using SoltaVex.Core;
using TMPro;

public class OfferwallThanksDialog : DialogBase
{
	[SerializeField]
	TextMeshProUGUI _titleText;
	[SerializeField]
	TextMeshProUGUI _contentText;
	[SerializeField]
	TextMeshProUGUI _okButtonText;

	public void Setup()
	{
		_titleText.text = DataManager.instance.uiLocalizationSettings.offerwallThanksDialogTitle;
		_contentText.text = DataManager.instance.uiLocalizationSettings.offerwalThanksDialogContent;
		_okButtonText.text = DataManager.instance.uiLocalizationSettings.offerwalThanksDialogOkButton;
	}
}
