/*
 * Information-only link dialog. Awake sets the title, the same-platform Android instructions and
 * an OK label, and the dialog has no callbacks of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class LinkSamePlatformDialog : LinkDialogBase
{
	[SerializeField]
	private Text _okButtonText;

	private void Awake()
	{
		_title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
		_content.text = UILocalizationSettings.main.linkSamePlatformAndroidContent.GetLocalized();
		_okButtonText.text = UILocalizationSettings.main.okButton.GetLocalized();
	}
}
