/*
 * Holds the static configuration for one regular business as a ScriptableObject asset. Payout and
 * timer values are not stored directly. Instead, this asset's base numbers and its evaluated
 * economy variables are fed into shared equations from the core configuration data. It finds its
 * runtime counterpart through the current user data and preloads its referenced assets in
 * sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex;
using SoltaVex.Core.Extensions;
using SoltaVex.Services.Debugging;
using SoltaVex.Services.Localization;
using SoltaVex.ThirdParty.TaskManager;
using SoltaVex.RalleTo.Features.PlotPoints;
using UnityEngine;
using Debug = SoltaVex.Services.Debugging.Debug;

[CreateAssetMenu]
public class BusinessData : BusinessDataBase, ICardDisplayData
{
    [Header("Payout")]
    [SerializeField] double _basePayout;
    [SerializeField] EconomyVariable _basePayoutBonus;

    [Header("Speed")]
    [SerializeField] int _baseTimerDuration;
    [SerializeField] EconomyVariable _baseTimerReduction;

    [SerializeField] List<Vector3> _businessRenovationOffsets;

    [Header("Unlock PlotPoint")] [SoltaVex.Core.WeakReference] [SerializeField]
    protected AssetReferencePlotPointSequenceData _unlockBusinessPlotPointAssetReference;

    [SerializeField] LocalizableString _businessOffSeasonUpgradeDialog;
    public double basePayout => _basePayout;
    public EconomyVariable basePayoutBonus => _basePayoutBonus;
    public int baseTimerDuration => _baseTimerDuration;
    public EconomyVariable baseTimerReduction => _baseTimerReduction;
    public List<Vector3> businessRenovationOffsets => _businessRenovationOffsets;
    
    public PlotPointSequenceData unlockBusinessPlotPoint =>
        _unlockBusinessPlotPointAssetReference.asset;

    public LocalizableString businessOffSeasonUpgradeDialog => _businessOffSeasonUpgradeDialog;

    /// <summary>
    /// The equation's variable names must match these dictionary keys. BaseBonus is evaluated on
    /// every call, so any active economy modifiers apply at once.
    /// </summary>
    public double GetPayout(int level, float multiplier)
    {
        Dictionary<string, double> payoutVariables = new Dictionary<string, double>() {
            { "level", level },
            { "BasePayout", _basePayout },
            { "BaseBonus", _basePayoutBonus.Evaluate() },
            { "multiplier", multiplier }
        };

        double payout = DataManager.instance.coreConfigurationData.businessPayout.Evaluate(payoutVariables, false);
        return payout;
    }
    
    /// <summary>
    /// Unlike GetPayout, no level is passed, so the timer equation sees only the base duration, the
    /// reduction and the multiplier.
    /// </summary>
    public double GetTimerDuration(int level, float multiplier)
    {
        return DataManager.instance.coreConfigurationData.businessTimer.Evaluate(new Dictionary<string, double>()
        {
            { "BaseTimerDuration", _baseTimerDuration },
            { "BaseTimerReduction", _baseTimerReduction.Evaluate() },
            { "multiplier", multiplier }
        }, false);
    }

    /// <summary>
    /// Returns null, with an error, when it is called before user data exists.
    /// </summary>
    public override IEconomyBindingProvider GetEconomyBindingProvider()
    {
        if (UserData.current == null)
        {
            Debug.LogError("BusinessData.GetEconomyBindingProvider: UserData is not ready yet");
            return null;
        }

        return UserData.current.GetBusinessFromBusinessData(this);
    }

    public UnityEngine.Coroutine Preload() => TaskManager.CreateTask(PreloadCoroutine()).Start();

    /// <summary>
    /// Each load finishes before the next starts: associated characters first, then the icon,
    /// prefab, small icon and upgrade card data.
    /// </summary>
    private IEnumerator PreloadCoroutine()
    {
        foreach (AssetReferenceCharacterData characterData in _associatedCharactersAssetReference)
        {
            yield return characterData.LoadAsyncCoroutine(null);
        }

        yield return _iconSpriteAssetReference.LoadAsyncCoroutine(null);
        yield return _businessPrefabAssetReference.LoadAsyncCoroutine(null);
        yield return _smallIconSpriteAssetReference.LoadAsyncCoroutine(null);
        yield return _upgradeCardDataAssetReference.LoadAsyncCoroutine(null);
    }

    [Serializable]
    public class Breakpoint
    {
        [HideInInspector]
        [SerializeField]
        private string _id = Guid.NewGuid().ToString();
        public string id => _id;

        public int level;
        [SerializeField] private List<UnlockAction> _unlockActions;
        public List<UnlockAction> unlockActionsList => _unlockActions;
        /// <summary>
        /// Read-only view over the same list that unlockActionsList exposes directly.
        /// </summary>
        public IEnumerable<UnlockAction> unlockActions => _unlockActions.AsEnumerable();
    }
}
