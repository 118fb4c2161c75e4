/*
 * Offers to remind the player to rate later or never. Awake localizes the texts and wires both
 * buttons: Later only closes the dialog, while Never also turns off
 * UserData.current.rateGameReminder before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RateLaterDialog : DialogBase {
	[SerializeField]
	TextMeshProUGUI _titleText;
	[SerializeField]
	TextMeshProUGUI _contentText;
	[SerializeField]
	Button _laterButton;
	[SerializeField]
	Button _neverButton;

	void Awake()
	{
		_titleText.text = DataManager.instance.uiLocalizationSettings.rateLaterDialogTitle.GetLocalized();
		_neverButton.onClick.AddListener(OnNeverButtonClicked);
		_laterButton.onClick.AddListener(OnLaterButtonClicked);

		// need to get casted text because... unity UI
		TextMeshProUGUI neverButton = _neverButton.GetComponentInChildren<TextMeshProUGUI>();
		// Button labels are optional children; a button with no TextMeshProUGUI child keeps
		// whatever text it has.
		if(neverButton != null)
		{
			neverButton.text = DataManager.instance.uiLocalizationSettings.rateLaterButtonNever.GetLocalized();
		}

		TextMeshProUGUI laterButton = _laterButton.GetComponentInChildren<TextMeshProUGUI>();
		if(laterButton != null)
		{
			laterButton.text = DataManager.instance.uiLocalizationSettings.rateLaterButtonLater.GetLocalized();
		}

		_contentText.text = DataManager.instance.uiLocalizationSettings.rateLaterContent.GetLocalized();

	}

	void OnLaterButtonClicked()
	{
		Close();
	}

	void OnNeverButtonClicked()
	{
		// Clearing this flag is the only difference from the Later button.
		UserData.current.rateGameReminder = false;
		Close();
	}
}
