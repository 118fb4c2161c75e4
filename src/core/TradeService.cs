/*
 * Schedules, picks and settles trades offered by characters in the current season. QueueForTrade
 * draws a spawn time, and UpdateTrade turns it into a timer that calls HandleTradeAvailable. That
 * method chooses a random valid trade from the season's list and raises onTradeAvailable.
 * CompleteTrade or CancelTrade then settles it and queues the next one. The spawn time and chosen
 * trade live in UserData.current.tradeState, while the timer handle is kept here and reused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TradeService : ServiceBase
{
    private static TradeService _instance;
    /// <summary>
    /// Found in the scene on first use and cached; if no TradeService exists it stays null and each
    /// access searches again.
    /// </summary>
    public static TradeService instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<TradeService>();
            return _instance;
        }
    }
    public TimerService.TimerEventRequest tradeIntervalTimer
    {
        get
        {
            return _tradeIntervalTimer;
        }
    }
    /// <summary>
    /// UpdateTrade creates this once, and later schedules amend it rather than creating another.
    /// </summary>
    private TimerService.TimerEventRequest _tradeIntervalTimer;
    public TradeService()
    {
    }
    public event Action<CharacterData> onTradeAvailable;
    public event Action onTradeComplete;
    public event Action onTradeCancelled;
    protected override void OnDestroy()
    {
        // Removes build handlers that QueueForTrade may have attached, so businesses do not call
        // back into a destroyed service.
        foreach (Business business in UserData.current.businesses)
        {
            business.onBusinessBuilt -= new Action<Business>(HandleBusinessBuilt);
        }
        base.OnDestroy();
    }
    public void QueueForTrade(bool resetTradeState)
    {
        // A season without trades schedules nothing and leaves any existing timer unchanged.
        if (SeasonService.instance.currentSeasonData.availableTradeData.Count <= 0)
            return;
        // Passing true clears the finished, cancelled or unavailable trade before the next one is
        // scheduled.
        if (resetTradeState)
            UserData.current.tradeState.Reset(false);
        bool anyBusinessBuilt = false;
        foreach (Business business in UserData.current.businesses)
        {
            if (business.isBuilt)
            {
                anyBusinessBuilt = true;
                break;
            }
        }
        // With no built business, every business gets a build handler; a spawn time is still drawn
        // below, and the first build draws a new one from that moment.
        if (!anyBusinessBuilt)
        {
            foreach (Business business in UserData.current.businesses)
                business.onBusinessBuilt += new Action<Business>(this.HandleBusinessBuilt);
        }
        // The spawn time is now plus a random number of seconds between the season's minimum and
        // maximum; for example, 120 and 300 give a trade 2 to 5 minutes from now.
        UserData.current.tradeState.tradeSpawnTime = TimerService.instance.now.AddSeconds((double)UnityEngine.Random.Range(SeasonService.instance.currentSeasonData.tradeSpawnIntervalMin, SeasonService.instance.currentSeasonData.tradeSpawnIntervalMax));
        this.UpdateTrade();
    }
    /// <summary>
    /// Detaches from every business first so that a later build does not queue again, then draws a
    /// fresh spawn time.
    /// </summary>
    public void HandleBusinessBuilt(BusinessBase business)
    {
        foreach (Business business1 in UserData.current.businesses)
            business1.onBusinessBuilt -= new Action<Business>(this.HandleBusinessBuilt);
        this.QueueForTrade(false);
    }
    public void UpdateTrade()
    {
        // A spawn time in the future arms the timer; one already passed, or the unset MinValue,
        // makes a trade available at once.
        if (UserData.current.tradeState.tradeSpawnTime >= TimerService.instance.now && UserData.current.tradeState.tradeSpawnTime != DateTime.MinValue)
        {
            if (this._tradeIntervalTimer != null)
                TimerService.instance.AmendTrigger(this._tradeIntervalTimer, TimerService.instance.now, UserData.current.tradeState.tradeSpawnTime, new Action(this.HandleTradeAvailable), false, true);
            else
            {
                this._tradeIntervalTimer = TimerService.instance.CreateTrigger(TimerService.instance.now, UserData.current.tradeState.tradeSpawnTime, new Action(this.HandleTradeAvailable), false);
                this._tradeIntervalTimer.id = "TRADE SERVICE INTERVAL TIMER";
            }
        }
        else
            this.HandleTradeAvailable();
    }
    /// <summary>
    /// Moves the pending spawn earlier by the skipped hours, so a trade due in 3 hours with a
    /// 1-hour skip becomes due in 2. The timer's start moves by the same amount, so its span is
    /// unchanged.
    /// </summary>
    public void SkipTime(double timeInHours)
    {
        if (SeasonService.instance.currentSeasonData.availableTradeData.Count <= 0 || this._tradeIntervalTimer == null || UserData.current.tradeState.tradeSpawnTime == DateTime.MinValue)
            return;
        UserData.current.tradeState.tradeSpawnTime = UserData.current.tradeState.tradeSpawnTime.AddHours(-timeInHours);
        TimerService.instance.AmendTrigger(this._tradeIntervalTimer, this._tradeIntervalTimer.scheduledTime.AddHours(-timeInHours), UserData.current.tradeState.tradeSpawnTime, new Action(this.HandleTradeAvailable), false, true);
    }
    public void HandleTradeAvailable()
    {
        List <TradeData> tradeDataList = this.GetValidTradeDatas();
        // Cleared first so that a pass with no valid trade leaves no stale trade behind.
        UserData.current.tradeState.currentTradeData = null;
        if (tradeDataList.Count > 0)
            UserData.current.tradeState.currentTradeData = tradeDataList[UnityEngine.Random.Range(0, tradeDataList.Count)];
        if (UserData.current.tradeState.currentTradeData != null)
        {
            // With no listener, the chosen trade stays current but is not announced and no new
            // trade is queued.
            if (this.onTradeAvailable == null)
                return;
            this.onTradeAvailable(UserData.current.tradeState.currentTradeData.tradeCharacter);
        }
        else
            this.QueueForTrade(true);
    }
    private List<TradeData> GetValidTradeDatas()
    {
        List<TradeData> tradeDataList = new List<TradeData>();
        foreach (TradeData availableTradeDatum in SeasonService.instance.currentSeasonData.availableTradeData)
        {
            if (this.IsValidTradeData(availableTradeDatum))
                tradeDataList.Add(availableTradeDatum);
        }
        return tradeDataList;
    }
    public void CompleteTrade()
    {
        // Payment is taken before the reward: cards if the trade takes cards, otherwise currency.
        TradeData tradeData = UserData.current.tradeState.currentTradeData;
        if (tradeData != null)
        {
            if (tradeData.takesCardData != null)
                UserData.current.cards.RemoveCards(tradeData.takesCardData.cardType, (int)tradeData.takesQuantity, true, "Trade", tradeData.takesCardData.displayName, "liquor", string.Empty, Convert.ToInt32(tradeData.givesQuantity));
            else
                UserData.current.RemoveCurrency(tradeData.takesCurrency, tradeData.takesQuantity, true, "Trade", ((UnityEngine.Object)tradeData).name, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0);
            // Only one reward is given, checked in the order crate, card, currency; crate contents
            // are drawn when the dialog is ready.
            if (tradeData.givesCrateData != null)
                ScreenManager.instance.ShowDialogAsync<CrateDialog>("CrateDialog", true, false, dialog =>
               {
                   var crateContents = tradeData.givesCrateData.GetCrateContents();
                   dialog.Show(crateContents, tradeData.givesCrateData, "Trade", ((UnityEngine.Object)tradeData).name, false);
               });
            else if (tradeData.givesCardData != null)
                UserData.current.cards.AddCards(tradeData.givesCardData.cardType, (int)tradeData.givesQuantity, true, "Trade", ((UnityEngine.Object)tradeData).name, string.Empty, string.Empty, 0);
            else
                UserData.current.AddCurrency(tradeData.givesCurrency, tradeData.givesQuantity, true, "Trade", ((UnityEngine.Object)tradeData).name, tradeData.takesCardData == null ? string.Empty : "card", string.Empty, tradeData.takesCardData == null ? string.Empty : tradeData.takesCardData.displayName, string.Empty, tradeData.takesCardData == null ? 0 : Convert.ToInt32(tradeData.takesQuantity), 0);
            // Records the completion, which IsValidTradeData reads to drop trades marked
            // removeFromPoolWhenComplete.
            UserData.current.tradeState.CompleteTrade(tradeData);
            if (this.onTradeComplete != null)
                this.onTradeComplete();
        }
        // Goal counters and the requeue run even when no trade is current.
        ++UserData.current.easyGoalState.tradesCompleted;
        ++UserData.current.mediumGoalState.tradesCompleted;
        ++UserData.current.hardGoalState.tradesCompleted;
        this.QueueForTrade(true);
    }
    /// <summary>
    /// Cancelling takes no payment and gives no reward; it cancels the state, notifies listeners
    /// and queues the next trade.
    /// </summary>
    public void CancelTrade()
    {
        UserData.current.tradeState.CancelTrade();
        if (this.onTradeCancelled != null)
            this.onTradeCancelled();
        this.QueueForTrade(true);
    }
    /// <summary>
    /// A trade is offered only if it passes every rule below; the first rule that fails rejects it.
    /// </summary>
    private bool IsValidTradeData(TradeData tradeData)
    {
        if (tradeData.removeFromPoolWhenComplete && UserData.current.tradeState.HasCompletedTrade(tradeData))
            return false;
        if (!UserData.current.IsCharacterUnlocked(tradeData.tradeCharacter))
            return false;
        // An ordinary character needs its associated business to exist, be active this season and
        // be built; special characters skip this check.
        if (tradeData.tradeCharacter.specialCharacter == SpecialCharacter.None)
        {
            Business withAssociatedCharacter = UserData.current.GetBusinessWithAssociatedCharacter(tradeData.tradeCharacter);
            if (withAssociatedCharacter == null || !SeasonService.instance.currentSeasonData.IsBusinessActive(withAssociatedCharacter.businessData) || !withAssociatedCharacter.isBuilt)
                return false;
        }
        if (tradeData.givesCardData != null && !UserData.current.CanAwardCard(tradeData.givesCardData))
            return false;
        // The taken card must be held in at least the required quantity, so takesQuantity 5 with 3
        // held rejects the trade. A business card also needs its business purchased, any other
        // card needs an unlocked owning character, and a card tied to neither is rejected.
        if (tradeData.takesCardData != null)
        {
            bool isBusinessCard = false;
            Business businessForCardType = UserData.current.GetBusinessForCardType(tradeData.takesCardData.cardType);
            if (businessForCardType != null)
            {
                isBusinessCard = true;
                if (!businessForCardType.purchased)
                    return false;
                if (UserData.current.cards.GetCardAmount(tradeData.takesCardData.cardType) < tradeData.takesQuantity)
                    return false;
            }
            if (!isBusinessCard)
            {
                Character characterForCardType = UserData.current.GetCharacterForCardType(tradeData.takesCardData.cardType);
                if (characterForCardType == null || !UserData.current.IsCharacterUnlocked(characterForCardType))
                    return false;
                if (UserData.current.cards.GetCardAmount(tradeData.takesCardData.cardType) < tradeData.takesQuantity)
                    return false;
            }
        }
        return true;
    }
}
