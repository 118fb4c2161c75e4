/*
 * One credit row: Setup copies the given sprite and text into its serialized icon and label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CreditDialogItem : MonoBehaviour
{
  [SerializeField] private Image _icon;
  [SerializeField] private TextMeshProUGUI _text;

  public void Setup(string text, Sprite icon)
  {
    _icon.sprite = icon;
    _text.text = text;
  }
}
