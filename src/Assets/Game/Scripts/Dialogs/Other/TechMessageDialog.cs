/*
 * Shows a title, message and optional numeric code. Both the OK and close buttons are hooked to
 * Close each time Show is called.
 */
using SoltaVex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TechMessageDialog : DialogBase
{
    [SerializeField]
    Button _okButton;
    [SerializeField]
    Button _closeButton;
    [SerializeField]
    TextMeshProUGUI _titleText;
    [SerializeField]
    TextMeshProUGUI _descriptionText;
    [SerializeField]
    TextMeshProUGUI _codeText;

    public void Show(string title, string message, int? code = null)
    {
        _closeButton.onClick.AddListener(Close);
        _okButton.onClick.AddListener(Close);

        _titleText.text = title;
        _descriptionText.text = message;

        if (code.HasValue)
        {
            // The code is zero-padded to at least three digits: 7 shows as "007", 1234 as "1234".
            _codeText.text = code.Value.ToString("000");
        } else
        {
            _codeText.text = string.Empty;
        }
    }
}
