/*
 * Dialog that only sets its title text and icon sprite. Callers fill it through Show once it is
 * opened.
 */
using SoltaVex.Core;
using SoltaVex.Localization;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Screens
{
	public class UpgradeCardItemDialog : DialogBase
	{
		[SerializeField] private TextMeshProUGUI _titleText;
		[SerializeField] private Image _icon;

		public void Show(string title, Sprite icon)
		{
			_titleText.text = title;
			_icon.sprite = icon;
		}
	}
}
