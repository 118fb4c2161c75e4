/*
 * A general dialog with a title, body text, an OK or red confirm button and an optional cancel
 * button. Each button runs its stored callback and then closes the dialog. Initialize must be
 * called to set the text and callbacks before the dialog is used.
 */
using UnityEngine;
using SoltaVex;
using System;
using UnityEngine.UI;
using TMPro;

public class BasicDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _title;

    [SerializeField]
    private TextMeshProUGUI _content;

    [SerializeField]
    private Button _okButton;

    [SerializeField]
    private TextMeshProUGUI _okButtonText;

    [SerializeField]
    private Button _redButton;

    [SerializeField]
    private TextMeshProUGUI _redButtonText;

    [SerializeField]
    private Button _cancelButton;

    private Action _cancelButtonCallback;
    private Action _okButtonCallback;

    #region Public Functions

    /// <summary>
    /// The callbacks are optional. useRedButton hides the normal OK button and puts okButtonText on
    /// the red button. Both paths check _redButton for null, so a prefab without a red button still
    /// works. In that case useRedButton leaves no confirm button visible.
    /// </summary>
    public void Initialize(string title, string content, string okButtonText, Action cancelCallback = null, Action okCallback = null, bool hideCancel = false, bool useRedButton = false)
    {
        _title.text = title;
        _content.text = content;
        _okButtonText.text = okButtonText;
        _cancelButtonCallback = cancelCallback;
        _okButtonCallback = okCallback;
        _cancelButton.gameObject.SetActive(!hideCancel);

        if (useRedButton)
        {
            _okButton.gameObject.SetActive(false);

            if (_redButton != null)
            {
                _redButton.gameObject.SetActive(true);
                _redButtonText.text = okButtonText;
            }
        }
        else if (_redButton != null)
            _redButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Drops the callback references so that a destroyed dialog keeps no captured closures.
    /// </summary>
    private void OnDestroy()
    {
        _cancelButtonCallback = null;
        _okButtonCallback = null;
    }

    /// <summary>
    /// The callback runs before Close, so it sees the dialog still open.
    /// </summary>
    public void HandleCancelButtonPress()
    {
        if (_cancelButtonCallback != null)
        {
            _cancelButtonCallback();
        }

        Close();
    }

    /// <summary>
    /// Same order as cancel: the OK callback runs first, then Close.
    /// </summary>
    public void HandleOkButtonPress()
    {
        if (_okButtonCallback != null)
        {
            _okButtonCallback();
        }

        Close();
    }

    #endregion
}
