/*
 * Builds one breakpoint reward and grants it to the player as soon as it is constructed; the
 * animated sequence that shows it runs later. For cash and liquor rewards, the constructor adds
 * the currency and then records an equal negative offset. Card crates are granted through the card
 * crate's own RewardPlayer, and any other crate through the base RewardPlayer. PlaySequence stores
 * a finish callback and hands this object to its owning MapPanelItem. During the sequence, spawned
 * objects, the reward object and the loot explosion are registered here, so InterruptSequence can
 * tear them down and the explosion-complete listener can remove this entry from the map screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BreakpointSequenceData
{
    /// <summary>
    /// Only stored by the constructor and read back through rewardQueuePosition; nothing in this
    /// class branches on it.
    /// </summary>
    public enum RewardQueueType
    {
        None = -1,
        Single = 0,
        Start = 1,
        Middle = 2,
        End = 3
    }

    private MapPanelItem _owner;
    private CrateItemDataBase _crateReward;
    private bool _rewardIsCash;
    private int _customerCount;
    private double _rewardAmount;
    private double _modifier;
    private List<GameObject> _gameObjects;
    private LootExplosion _explosion;
    private Action _onFinished;
    private BreakpointRewardBase _rewardObject;
    private RewardQueueType _rewardQueuePosition;

    /// <summary>
    /// Cash reward: crateReward is null and rewardIsCash is true, so the constructor takes the
    /// currency branch and cashAmount becomes rewardAmount.
    /// </summary>
    public BreakpointSequenceData(MapPanelItem owner, double modifier, double cashAmount, int customerCount, string subSource, RewardQueueType rewardQueuePosition) : this(owner, null, true, cashAmount, customerCount, modifier, subSource, rewardQueuePosition)
    {
    }

    /// <summary>
    /// Crate reward: the amount is read from the crate's GetRewardItemQuantity before delegating,
    /// so crateReward must not be null here.
    /// </summary>
    public BreakpointSequenceData(MapPanelItem owner, double modifier, CrateItemDataBase crateReward, int customerCount, string subSource, RewardQueueType rewardQueuePosition) : this(owner, crateReward, false, crateReward.GetRewardItemQuantity(), customerCount, modifier, subSource, rewardQueuePosition)
    {
    }


    /// <summary>
    /// Every field is assigned before the grant below, because the grant reads _owner.businessData
    /// and _customerCount.
    /// </summary>
    private BreakpointSequenceData(MapPanelItem owner, CrateItemDataBase crateReward, bool rewardIsCash, double rewardAmount, int customerCount, double modifier, string subSource, RewardQueueType rewardQueuePosition)
    {
        _owner = owner;
        _crateReward = crateReward;
        _rewardIsCash = rewardIsCash;
        _rewardAmount = rewardAmount;
        _rewardQueuePosition = rewardQueuePosition;
        _modifier = modifier;
        _gameObjects = new List<GameObject>();
        _customerCount = customerCount;

        if (_rewardIsCash)
        {
            UserData.current.AddCurrency(UserData.Currency.Cash, _rewardAmount, true, "Breakpoint", string.Empty, "business", string.Empty, _owner.businessData.displayName, string.Empty, 0, _customerCount);
            // The offset mirrors the grant exactly; for example, a 500 cash reward calls
            // AddCurrency(+500) and then AddCurrencyOffset(-500).
            UserData.current.AddCurrencyOffset(UserData.Currency.Cash, -_rewardAmount);
        }
        else if (_crateReward.GetCrateContentType() == CrateContentType.Liquors)
        {
            UserData.current.AddCurrency(UserData.Currency.Liquor, _rewardAmount, true, "Breakpoint", string.Empty, "business", string.Empty, _owner.businessData.displayName, string.Empty, 0, _customerCount);
            UserData.current.AddCurrencyOffset(UserData.Currency.Liquor, -_rewardAmount);
        }
        else if (_crateReward.GetCrateContentType() == CrateContentType.Card)
        {
            // A card crate is handled as either CardCrateItemData or RandomCardCrateItemData; if
            // it is neither type, nothing is granted.
            CardCrateItemData cardCrateitemData = _crateReward as CardCrateItemData;
            if (cardCrateitemData != null)
            {
                var level = UserData.current.GetBusinessFromBusinessData(owner.businessData).level;
                cardCrateitemData.RewardPlayer(_rewardAmount, "Breakpoint", cardCrateitemData.card.displayName, "business", owner.businessData.name, _customerCount);
            }
            else
            {
                RandomCardCrateItemData randomCardCrateItemData = _crateReward as RandomCardCrateItemData;
                if (randomCardCrateItemData != null)
                {
                    randomCardCrateItemData.RewardPlayer(_rewardAmount, "Breakpoint", randomCardCrateItemData.displayName, "business", owner.businessData.name, _customerCount);
                }
            }
        }
        else
        {
            // Every other crate content type uses the caller's subSource as the reward's
            // sub-source and passes empty strings for the business fields.
            _crateReward.RewardPlayer(_rewardAmount, "Breakpoint", subSource, string.Empty, string.Empty, _customerCount);
        }
    }

    #region Properties

    public MapPanelItem owner { get { return _owner; } }
    public CrateItemDataBase crateReward { get { return _crateReward; } }
    public bool rewardIsCash { get { return _rewardIsCash; } }
    public double rewardAmount { get { return _rewardAmount; } }
    public double modifier { get { return _modifier; } }
    public RewardQueueType rewardQueuePosition { get { return _rewardQueuePosition; } }

    #endregion

    #region Methods

    public void PlaySequence(Action onFinished)
    {
        // The callback is kept until InvokeOnFinished runs; this class never calls it by itself.
        _onFinished = onFinished;
        _owner.PlayBreakpointSequence(this);
    }

    public void TrackExplosion(LootExplosion explosion)
    {
        _explosion = explosion;
    }

    /// <summary>
    /// Returns OnExplosionComplete as a delegate, so finishing the explosion removes this sequence
    /// from the map screen.
    /// </summary>
    public System.Action GetExplosionCompleteListener()
    {
        return OnExplosionComplete;
    }

    public void AddGameObject(GameObject go)
    {
        // Duplicate objects are ignored. After InterruptSequence nulls the list, further adds are
        // silently dropped.
        if (_gameObjects != null && !_gameObjects.Contains(go))
        {
            _gameObjects.Add(go);
        }
    }

    public void AddReward(BreakpointRewardBase reward)
    {
        _rewardObject = reward;
    }

    /// <summary>
    /// Order of teardown: interrupt and release the reward object, destroy each tracked GameObject
    /// that still exists, then recycle the explosion's items immediately.
    /// </summary>
    public void InterruptSequence()
    {
        if (_rewardObject != null)
        {
            _rewardObject.InterruptSequence();
        }

        _rewardObject = null;

        for (int i = 0; i < _gameObjects.Count; i++)
        {
            var go = _gameObjects[i];
            if (go != null)
            {
                UnityEngine.Object.Destroy(go);
            }
        }
        _gameObjects.Clear();
        // Setting the list to null makes AddGameObject a no-op from now on.
        _gameObjects = null;

        if (_explosion != null)
        {
            _explosion.RecycleItemsNow();
        }
        _explosion = null;
    }

    public void InvokeOnFinished()
    {
        // Does nothing when PlaySequence was never called or was given null.
        if (_onFinished != null)
        {
            _onFinished.Invoke();
        }
    }

    private void OnExplosionComplete()
    {
        ScreenManager.instance.mapScreen.RemoveBreakpointSequenceData(this);
    }

    #endregion
}
