/*
 * Dialog asking which device's data to keep. Awake fills the title, body and both button labels
 * from localized settings. Each button handler forwards the press to whichever callback the caller
 * assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.ThirdParty.LitJson;

public class ChooseDataDialog : LinkDialogBase
{
	[SerializeField]
	private Text _thisDeviceButtonText;
	[SerializeField]
	private Text _otherDeviceButtonText;

	public Action onOtherDeviceSelected;
	public Action onThisDeviceSelected;

	private void Awake()
	{
		_title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
		_content.text = UILocalizationSettings.main.chooseDataDialogContent.GetLocalized();
		_otherDeviceButtonText.text = UILocalizationSettings.main.chooseDataDialogOtherDeviceButton.GetLocalized();
		_thisDeviceButtonText.text = UILocalizationSettings.main.chooseDataDialogThisDeviceButton.GetLocalized();
	}

	public void Initialize(JsonData userData)
	{

	}

	public void HandleOtherDevicePressed()
	{
		// The null check makes a press on an unwired button do nothing instead of throwing.
		if (onOtherDeviceSelected != null)
		{
			onOtherDeviceSelected();
		}
	}

	public void HandleThisDevicePressed()
	{
		if (onThisDeviceSelected != null)
		{
			onThisDeviceSelected();
		}
	}
}
