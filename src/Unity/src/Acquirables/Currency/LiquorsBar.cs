/*
 * Shows the player's liquor count in the HUD and is the target that collected liquor flies toward.
 * The amount is shown as a whole number with no suffix. DidCollect refreshes the text, so the
 * count updates when a collection lands. The add button follows Store availability.
 */
using SoltaVex;
using SoltaVex.Services.Debugging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Core;

public class LiquorsBar : MonoBehaviour, ILootTarget
{
    [SerializeField] TextMeshProUGUI _liquorsAmount = null;
    [SerializeField] RectTransform _liquorIcon = null;
    [SerializeField] Animator _liquorAnimator = null;
    [SerializeField] GameObject _addLiquorButton = null;

    public RectTransform liquorIcon
    {
        get
        {
            return _liquorIcon;
        }
    }

    public void UpdateHud()
    {
        double liquors = UserData.current.GetCurrencyQuantityWithOffset(UserData.Currency.Liquor);
        // The cast to long drops any fraction, so 12.9 shows as 12.
        _liquorsAmount.text = ((long)liquors).ToString();

        if (!_addLiquorButton.activeSelf && Singleton<DataManager>.instance.coreConfigurationData.CanHudButtonBeEnabled(ScreenID.Store))
        {
            _addLiquorButton.SetActive(true);
        }
        else if (_addLiquorButton.activeSelf && !Singleton<DataManager>.instance.coreConfigurationData.CanHudButtonBeEnabled(ScreenID.Store))
        {
            _addLiquorButton.SetActive(false);
        }
    }

    public Rect GetLootTargetWorldRect()
    {
        // The loot target is the amount text's rect, not the separate icon exposed through
        // liquorIcon.
        return _liquorsAmount.rectTransform.GetWorldRect();
    }

    public void PlayGlow()
    {
        if (_liquorAnimator != null)
        {
            _liquorAnimator.SetTrigger("Glow");
        }
    }

    public void OnCollectableItemSpawned() { }

    public void DidCollect()
    {
        UpdateHud();
    }
}
