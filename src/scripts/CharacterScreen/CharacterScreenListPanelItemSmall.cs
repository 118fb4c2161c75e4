/*
 * A small list row showing a character's name and level with a toggle; the swap callback fires
 * only when the swap button is pressed while the toggle is on.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;

public class CharacterScreenListPanelItemSmall : MonoBehaviour
{
	public Toggle toggle { get { return _toggle; } }

	[SerializeField, Header("Components")] TextMeshProUGUI _nameText;
	[SerializeField] TextMeshProUGUI _levelText;
	[SerializeField] TextMeshProUGUI _descriptionText;
	[SerializeField] Toggle _toggle;

	Action<Character> _swapSelectCallback;
	Character _character;

	/// <summary>These are selected through a button instead of a click on the item.</summary>
	public void Setup(Character character, Action<Character> swapSelectCallback)
	{
		_swapSelectCallback = swapSelectCallback;
		_character = character;
		Refresh();
	}

	/// <summary>
	/// Drops the callback and character references on destroy.
	/// </summary>
	public void OnDestroy()
	{
		_swapSelectCallback = null;
		_character = null;
	}

	/// <summary>
	/// Reads _character, so Setup must have run first.
	/// </summary>
	public void Refresh()
	{
		_nameText.text = _character. characterData.displayName;
		_levelText.text = string.Format("Level {0}", _character.level);
		_descriptionText.text = "TEMP";
	}

	public void HandleSwapButtonPressed()
	{
		if(_toggle.isOn && _swapSelectCallback != null)
		{
			_swapSelectCallback(_character);
		}
	}
}
