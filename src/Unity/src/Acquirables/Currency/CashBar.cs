/*
 * Shows the player's cash in the HUD and is the spot that collected cash flies toward. UpdateHud
 * reads the offset-adjusted cash amount, writes it with a smaller suffix, and matches the add-cash
 * button to whether the Store HUD button may be enabled.
 */
using SoltaVex;
using SoltaVex.Core;
using SoltaVex.Services.Debugging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CashBar : MonoBehaviour, ILootTarget
{
    [SerializeField] TextMeshProUGUI _cashAmount = null;
    [SerializeField] RectTransform _lootTarget = null;
    [SerializeField] Animator _cashIconAnimator = null;
    [SerializeField] GameObject _addCashButton = null;

    public void UpdateHud()
    {
        double cash = UserData.current.GetCurrencyQuantityWithOffset(UserData.Currency.Cash);
        string formattedCash = FormattingUtilities.GetFormattedNumber(cash, true, false);
        string shorthandSymbol = FormattingUtilities.GetSymbol(cash, true);
        // The suffix sits in a TextMeshPro size tag, so it is drawn at 60% of the number's size.
        _cashAmount.text = string.Format("{0} <size=60%>{1}</size>", formattedCash, shorthandSymbol);

        // SetActive is called only when the button's current state differs from the Store
        // permission, so repeated refreshes leave it alone.
        if (!_addCashButton.activeSelf && Singleton<DataManager>.instance.coreConfigurationData.CanHudButtonBeEnabled(ScreenID.Store))
        {
            _addCashButton.SetActive(true);
        }
        else if (_addCashButton.activeSelf && !Singleton<DataManager>.instance.coreConfigurationData.CanHudButtonBeEnabled(ScreenID.Store))
        {
            _addCashButton.SetActive(false);
        }
    }

    public Rect GetLootTargetWorldRect()
    {
        return _lootTarget.GetWorldRect();
    }

    public void OnCollectableItemSpawned() { }

    public void PlayGlow()
    {
        // The glow animator is optional; with none assigned, PlayGlow does nothing.
        if (_cashIconAnimator != null)
        {
            _cashIconAnimator.SetTrigger("Glow");
        }
    }

    public void DidCollect() { }
}
