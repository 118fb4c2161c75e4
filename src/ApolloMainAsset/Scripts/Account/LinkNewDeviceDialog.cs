/*
 * Code entry for linking a new device. The link button starts disabled and is pressable only while
 * the input holds exactly eight characters. On press, it hands the raw input text to
 * onCodeSubmitted.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LinkNewDeviceDialog : LinkDialogBase
{
	[SerializeField]
	private Text _inputPromptText;
	[SerializeField]
	private InputField _input;
	[SerializeField]
	private Button _linkButton;
	[SerializeField]
	private Text _linkButtonText;

	public Action<string> onCodeSubmitted;

	private const int CODE_LENGTH = 8;

	private void Awake()
	{
		_title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
		_content.text = UILocalizationSettings.main.linkNewDeviceDialogContent.GetLocalized();
		_inputPromptText.text = UILocalizationSettings.main.linkNewDeviceDialogInputPrompt.GetLocalized();
		_linkButtonText.text = UILocalizationSettings.main.linkNewDeviceDialogLinkButton.GetLocalized();

		_linkButton.interactable = false;
	}

	public void HandleInputChanged(string value)
	{
		// Only the length is checked, not the content. Seven or nine characters disable the button
		// again, and any eight enable it.
		_linkButton.interactable = value.Length == CODE_LENGTH;
	}

	public void HandleLinkButtonPressed()
	{
		if (onCodeSubmitted != null)
		{
			onCodeSubmitted.Invoke(_input.text);
		}
	}
}
