/*
 * Fills one list row with a business's icon sprite and display name, taken from its BusinessData.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewSeasonDialogBusinessItem : MonoBehaviour
{
	[SerializeField] Image _icon = null;
	[SerializeField] TMPro.TextMeshProUGUI _text = null;

	public void Initialize(BusinessData businessData)
	{
		_icon.sprite = businessData.iconSprite;
		_text.text = businessData.displayName;
	}
}
