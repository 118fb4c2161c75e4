using SoltaVex.Services.Translations;

using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CreditDialog : BaseCreditDialog
{
  [SerializeField] private TextMeshProUGUI _title;
  [SerializeField] private TextMeshProUGUI _okButton;
  [SerializeField] private TextMeshProUGUI _messageDisplay;
  [SerializeField] private Transform _creditItemContainer;
  [SerializeField] private GameObject _creditItemPrefab;

  /// <summary>
  /// Creates UI element pages with data representing each credit provided.
  /// </summary>
  /// <param name="credits">The credits to be displayed in this dialog.</param>
  /// <param name="message">The message to be displayed in the dialog.</param>
  public override void Show(IEnumerable<Credit> credits, string message)
  {
    _title.text = UILocalizationSettings.main.creditDialogTitle.GetLocalized();
    _okButton.text = UILocalizationSettings.main.creditDialogOkButton.GetLocalized();
    _messageDisplay.text = message;

    foreach (Credit credit in credits)
    {
      if (credit.isValid)
      {
        CreditDialogItem item = Instantiate(_creditItemPrefab).GetComponent<CreditDialogItem>();
        item.Setup(credit.GetCreditText(), credit.GetCreditIcon());
        item.transform.SetParent(_creditItemContainer, false);
      }
    }
  }
}
