/*
 * Shows the player's HashCoins balance as a whole number and shows or hides the add-coins button
 * according to whether the store HUD button is allowed. As a loot target, it gives the balance
 * text's world rectangle and refreshes the display when a collect finishes.
 */
using SoltaVex;
using SoltaVex.Services.Debugging;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Core;

public class HashCoinBar : MonoBehaviour, ILootTarget
{
    [SerializeField] TextMeshProUGUI _hashCoinAmount = null;
    [SerializeField] GameObject _addHashCoinsButton = null;

    public void UpdateHud()
    {
        double hashCoins = UserData.current.GetCurrencyQuantityWithOffset(UserData.Currency.HashCoins);
        // Casting to long truncates toward zero, so a balance of 12.9 shows as 12.
        _hashCoinAmount.text = ((long)hashCoins).ToString();

        // The button changes only when its active state differs from what the configuration
        // allows, so repeated refreshes leave it alone.
        if (!_addHashCoinsButton.activeSelf && Singleton<DataManager>.instance.coreConfigurationData.CanHudButtonBeEnabled(ScreenID.Store))
        {
            _addHashCoinsButton.SetActive(true);
        }
        else if (_addHashCoinsButton.activeSelf && !Singleton<DataManager>.instance.coreConfigurationData.CanHudButtonBeEnabled(ScreenID.Store))
        {
            _addHashCoinsButton.SetActive(false);
        }
    }

    public Rect GetLootTargetWorldRect()
    {
        return _hashCoinAmount.rectTransform.GetWorldRect();
    }

    public void OnCollectableItemSpawned() { }

    public void DidCollect()
    {
        UpdateHud();
    }
}
