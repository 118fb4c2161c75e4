/*
 * First step of device linking. Awake localizes the title, the body and the old- and new-device
 * button labels. Each press handler invokes the matching callback set by the caller and ignores
 * the press if that callback is unset.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.ThirdParty.LitJson;

public class LinkDeviceDialog : LinkDialogBase
{
	[SerializeField]
	private Text _oldDeviceButtonText;
	[SerializeField]
	private Text _newDeviceButtonText;

	public Action onOldDeviceSelected;
	public Action onNewDeviceSelected;

	private void Awake()
	{
		_title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
		_content.text = UILocalizationSettings.main.linkDeviceDialogContent.GetLocalized();
		_oldDeviceButtonText.text = UILocalizationSettings.main.linkDeviceDialogOldDeviceButton.GetLocalized();
		_newDeviceButtonText.text = UILocalizationSettings.main.linkDeviceDialogNewDeviceButton.GetLocalized();
	}

	public void HandleOldDevicePressed()
	{
		if (onOldDeviceSelected != null)
		{
			onOldDeviceSelected.Invoke();
		}
	}

	public void HandleNewDevicePressed()
	{
		if (onNewDeviceSelected != null)
		{
			onNewDeviceSelected.Invoke();
		}
	}
}
