/*
 * Liquor dialog that holds a buy button reference and passes closing straight to DialogBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiquorsDialog : DialogBase
{
    [SerializeField]
    private Button _buyButton;

    public void Show()
    {
    }

    protected override void OnClosed(DialogBase dialog)
    {
        base.OnClosed(dialog);
    }

    public void HandleBuyButtonPressed()
    {
    }
}
