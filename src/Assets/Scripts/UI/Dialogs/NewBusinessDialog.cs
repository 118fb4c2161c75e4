/*
 * Presents a newly unlocked business with its icon and name. Taps are ignored until
 * HandleAnimationComplete runs, and that call also reveals the continue button. After that, a tap
 * or the back button runs the callback supplied to Setup and then closes the dialog.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class NewBusinessDialog : DialogBase
{
    [SerializeField]
    private Image _businessIcon;

    [SerializeField]
    private TextMeshProUGUI _businessName;

    [SerializeField]
    private GameObject _continueButton;

    private bool _tapsAllowed;

    private Action _onAnimationComplete;

    public void Setup(Business _business, Action onAnimationComplete)
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1);
        // The overlay is kept active while this dialog is up, and the continue button is hidden
        // until the intro animation is done.
        ScreenManager.instance.keepOverlayActive = true;
        _continueButton.SetActive(false);
        _onAnimationComplete = onAnimationComplete;
        _businessIcon.sprite = _business.businessData.iconSprite;
        _businessName.text = _business.businessData.displayName;
    }

    public void HandleAnimationComplete()
    {
        _tapsAllowed = true;
        _continueButton.SetActive(true);
    }

    protected override void HandleBackButtonPressed()
    {
        HandleTap();
    }

    public void HandleTap()
    {
        // Before HandleAnimationComplete, taps and back presses are swallowed. Afterwards the
        // callback runs before Close, and a null callback is simply skipped.
        if (_tapsAllowed)
        {
            if (_onAnimationComplete != null)
            {
                _onAnimationComplete();
            }

            Close();
        }
    }
}
