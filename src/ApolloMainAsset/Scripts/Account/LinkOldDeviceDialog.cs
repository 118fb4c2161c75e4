/*
 * Asks whether the old device is on the same platform or another one. Awake localizes the labels
 * and gives the same-platform button the Android device-type text. Each handler calls its callback
 * if one is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LinkOldDeviceDialog : LinkDialogBase
{
	[SerializeField]
	private Text _samePlatformButtonText;
	[SerializeField]
	private Text _anotherPlatformButtonText;

	public Action onSamePlatformSelected;
	public Action onAnotherPlatformSelected;

	private void Awake()
	{
		_title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
		_content.text = UILocalizationSettings.main.linkDeviceDialogChooseDeviceType.GetLocalized();
		_samePlatformButtonText.text = UILocalizationSettings.main.linkDeviceDialogAndroidDeviceType.GetLocalized();
		_anotherPlatformButtonText.text = UILocalizationSettings.main.linkDeviceDialogOtherDeviceType.GetLocalized();
	}

	public void HandleSamePlatformPressed()
	{
		// An unassigned callback makes this press do nothing.
		if (onSamePlatformSelected != null)
		{
			onSamePlatformSelected();
		}
	}

	public void HandleAnotherPlatformPressed()
	{
		if (onAnotherPlatformSelected != null)
		{
			onAnotherPlatformSelected();
		}
	}
}
