/*
 * Title and content text fields that derived link dialogs fill with localized strings in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class LinkDialogBase : DialogBase
{
	[SerializeField]
	protected Text _title;
	[SerializeField]
	protected Text _content;
}
