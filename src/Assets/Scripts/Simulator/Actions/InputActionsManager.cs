/*
 * Keeps, for the simulator, every possible player input action, grouped by the kind of cost or
 * requirement it has, and raises an event when a group has at least one action that can be taken
 * now. Start builds all actions from the current season's data and subscribes to user-data and
 * goal events. Each change handler refreshes only the matching group, rebuilds the public
 * available list and schedules a timer trigger for the current time; the trigger's callback raises
 * the event only if the list is still non-empty when it runs. Cash is checked by a
 * self-rescheduling timer instead of an event, and some triggers are moved to the idle end time
 * while the simulator is idle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Simulator {
    public class InputActionsManager : Singleton<InputActionsManager> {
        /// <summary>
        /// These events are raised only from the Notify methods at the end of the class, which run
        /// as TimerService callbacks rather than straight from the change handlers.
        /// </summary>
        public event Action onCashActionsAvailable;
        public event Action onCardActionsAvailable;
        public event Action onHashcoinActionsAvailable;
        public event Action onLiquorActionsAvailable;
        public event Action onCharacterReqActionsAvailable;
        public event Action onClaimGoalActionAvailable;
        public event Action onFreeTrunkActionAvailable;
        public event Action onVideoAdAvailable;

        /// <summary>
        /// Set to true only once Start has built the actions and subscribed, and cleared first
        /// thing in Stop.
        /// </summary>
        private bool _isActive = false;
        
        #region Action Collections
        /// <summary>
        /// Every tracked action sorted by its type flags, filled by Track; one action can sit in
        /// several lists when its type has several cost flags.
        /// </summary>
        private List<BaseInputAction> _allCashActions = new List<BaseInputAction>();
        private List<BaseInputAction> _allCardActions = new List<BaseInputAction>();
        private List<BaseInputAction> _allHashActions = new List<BaseInputAction>();
        private List<BaseInputAction> _allLiquorActions = new List<BaseInputAction>();
        private List<BaseInputAction> _allCharacterReqActions = new List<BaseInputAction>();

        /// <summary>
        /// Rebuilt by the change handlers from the matching private list, holding only the actions
        /// whose Refresh left them available.
        /// </summary>
        public List<BaseInputAction> availableCashActions = new List<BaseInputAction>();
        public List<BaseInputAction> availableCardActions = new List<BaseInputAction>();
        public List<BaseInputAction> availableHashcoinsActions = new List<BaseInputAction>();
        public List<BaseInputAction> availableLiquorActions = new List<BaseInputAction>();
        public List<BaseInputAction> availableCharacterReqActions = new List<BaseInputAction>();
        public List<BaseInputAction> availablePurchaseBusinessActions = new List<BaseInputAction>();
        public List<BaseInputAction> availableBuildBusinessActions = new List<BaseInputAction>();

        /// <summary>
        /// Each of these is replaced with a new instance on every rebuild, so references to an
        /// older instance go stale after a new season.
        /// </summary>
        public BaseInputAction claimGoalAction;
        public BaseInputAction freeTrunkAction;
        public BaseInputAction videoAdAction;
        #endregion

        #region Triggers
        /// <summary>
        /// Drives the periodic cash check; deleted and recreated by each rebuild so that only one
        /// exists.
        /// </summary>
        private TimerService.TimerEventRequest _cashBuyTimer = null;

        /// <summary>
        /// Each request is created on first use and then amended, so a group reuses one request
        /// object instead of adding a new trigger every time its handler runs.
        /// </summary>
        private TimerService.TimerEventRequest _scheduledCashNotifyReq = null;
        private TimerService.TimerEventRequest _scheduledCardNotifyReq = null;
        private TimerService.TimerEventRequest _scheduledHashcoinNotifyReq = null;
        private TimerService.TimerEventRequest _scheduledLiquorNotifyReq = null;
        private TimerService.TimerEventRequest _scheduledCharacterNotifyReq = null;
        private TimerService.TimerEventRequest _scheduledCollectionNotifyReq = null;
        private TimerService.TimerEventRequest _scheduledFreeTrunkNotifyReq = null;
        private TimerService.TimerEventRequest _scheduledClaimGoalNotifyReq = null;
        private TimerService.TimerEventRequest _scheduledVideoAdNotifyReq = null;
        #endregion

        /// <summary>
        /// Building first means every list and action field is filled before any subscribed handler
        /// can run and read them.
        /// </summary>
        public void Start() {
            HandleNewSeasonStarted();

            UserData.current.onAscensionStarted += HandleNewSeasonStarted;
            UserData.current.cards.onCardsChanged += HandleCardsChanged;
            UserData.current.onHashCoinsChanged += HandleHashcoinsChanged;
            UserData.current.onLiquorsChanged += HandleLiquorChanged;
            UserData.current.onCharacterAdded += HandleCharacterChanged;
            UserData.current.onGlobalBonusChanged += HandleGlobalBonusChanged;
            UserData.current.onFreeCrateCollected += HandleFreeCrateCollected;

            GoalService.instance.onGoalReady += HandleGoalReady;

            _isActive = true;
        }

        /// <summary>
        /// Removes exactly the handlers Start added, after clearing the active flag.
        /// </summary>
        public void Stop() {
            _isActive = false;

            UserData.current.onAscensionStarted -= HandleNewSeasonStarted;
            UserData.current.cards.onCardsChanged -= HandleCardsChanged;
            UserData.current.onHashCoinsChanged -= HandleHashcoinsChanged;
            UserData.current.onLiquorsChanged -= HandleLiquorChanged;
            UserData.current.onCharacterAdded -= HandleCharacterChanged;
            UserData.current.onGlobalBonusChanged -= HandleGlobalBonusChanged;
            UserData.current.onFreeCrateCollected -= HandleFreeCrateCollected;

            GoalService.instance.onGoalReady -= HandleGoalReady;
        }

        public bool IsActive() { return _isActive; }

        /// <summary>
        /// The type is a flag set checked bit by bit, so an action typed CashCost | CardCost lands
        /// in both the cash and card lists; an action with none of these five flags is kept in no
        /// list.
        /// </summary>
        private void Track(BaseInputAction action) {

            if((action.type & BaseInputAction.ConditionType.CashCost) != 0)
            {
                _allCashActions.Add(action);
            }

            if ((action.type & BaseInputAction.ConditionType.CardCost) != 0) {
                _allCardActions.Add(action);
            }

            if ((action.type & BaseInputAction.ConditionType.HashCoinCost) != 0) {
                _allHashActions.Add(action);
            }

            if ((action.type & BaseInputAction.ConditionType.LiquorCost) != 0) {
                _allLiquorActions.Add(action);
            }

            if ((action.type & BaseInputAction.ConditionType.CharacterRequirement) != 0) {
                _allCharacterReqActions.Add(action);
            }
        }

        /// <summary>
        /// The lists are cleared before repopulating so a season change drops old actions. Order
        /// matters: video ads must exist before GlobalAvailabilityRefresh reads videoAdAction.
        /// Afterwards only hashcoin and video-ad availability is recomputed at once; cash waits for
        /// the timer, and cards, liquor, characters and goals wait for their next event.
        /// </summary>
        private void BuildPlayerActionsFromScratch()
        {
            _allCashActions.Clear();
            _allCardActions.Clear();
            _allHashActions.Clear();
            _allLiquorActions.Clear();
            _allCharacterReqActions.Clear();

            PopulatePlayerActionsForCharacters();
            PopulatePlayerActionsForBusinesses();
            PopulatePlayerActionsForVideoAds();
            PopulatePlayerActionsForStore();
            PopulatePlayerActionsForGoals();

            SetupCashBuyTimer();
            GlobalAvailabilityRefresh();
        }

        private void PopulatePlayerActionsForCharacters()
        {
            foreach (CharacterData cd in Singleton<DataManager>.instance.allCharacterDatas) {

                // Characters up to one season ahead are kept: with seasonIndex 2, unlockSeason 3
                // is tracked and unlockSeason 4 is skipped.
                if (cd.unlockSeason > UserData.current.seasonIndex + 1) {
                    continue;
                }

                Track(new UpgradeCharacterAction(cd));

                // A character the user doesn't have yet gives null here; its action is still
                // tracked, but there is no instance whose upgrades could be watched.
                Character c = UserData.current.GetCharacterFromCharacterData(cd);
                if (c != null) {
                    // Upgrades don't come through the user-data events, so each owned character is
                    // hooked directly to refresh the character-requirement group.
                    c.onUpgraded += HandleCharacterChanged;
                }
            }
        }

        private void PopulatePlayerActionsForBusinesses() {
            foreach (Business biz in UserData.current.businesses) {
                // Businesses whose data is not among the current season's active businesses get no
                // actions at all.
                if (null == SeasonService.instance.currentSeasonData.activeBusinesses.Find(x => x.businessData == biz.businessData))
                {
                    continue;
                }

                Track(new AutomateBusinessAction(biz));
                Track(new AddCustomersBusinessAction(biz));
                Track(new BuildBusinessAction(biz));
                Track(new PurchaseBusinessAction(biz));
                Track(new UpgradeBusinessAction(biz));
            }
        }

        private void PopulatePlayerActionsForGoals() {
            claimGoalAction = new ClaimGoalAction();
            Track(claimGoalAction);
        }

        private void PopulatePlayerActionsForStore() {

            foreach (SeasonData.SeasonalStoreCrateData seasonCrate in SeasonService.instance.currentSeasonData.storeTrunkCrates) {
                if (seasonCrate.crateData.crateType == CrateType.StoreGold) {
                    Track(new StorePurchaseTrunkAction(seasonCrate));
                    break; // only one gold crate is supported
                }
            }

            freeTrunkAction = new CollectFreeTrunkAction();
            Track(freeTrunkAction);

            // Schedules the first free-trunk notification at now plus the time left until the free
            // crate.
            HandleFreeCrateCollected();
        }

        private void PopulatePlayerActionsForVideoAds() {
            videoAdAction = new VideoAdsAction();
            Track(videoAdAction);
        }

        private void SetupCashBuyTimer() {
            // Without this delete, each rebuild would leave an older cash timer running beside the
            // new one.
            if (_cashBuyTimer != null) {
                TimerService.instance.DeleteEventRequest(_cashBuyTimer);
            }

            // The first cash check runs cashBuyWaitSeconds from now; with a setting of 30 it fires
            // 30 seconds into simulated time.
            _cashBuyTimer = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddSeconds(Simulator.instance.settings.cashBuyWaitSeconds), HandleCashActions, false);
            _cashBuyTimer.id = "CASH BUY TIMER";
        }

        private void GlobalAvailabilityRefresh() {
            // Refreshes hashcoin availability by reusing the event handler with the current
            // balance, then the video ad through the bonus handler.
            HandleHashcoinsChanged(UserData.current, UserData.current.hashCoins);
            HandleGlobalBonusChanged();
        }

        /// <summary>
        /// While the simulator is idle, this moves its own timer to the idle end time and returns
        /// without refreshing anything. Otherwise it refreshes every cash action, schedules the
        /// cash notification if any is available, and pushes its timer another cashBuyWaitSeconds
        /// ahead, so it keeps repeating.
        /// </summary>
        private void HandleCashActions() {

            if (Simulator.instance.isIdle) {
                if (_cashBuyTimer != null) {
                    TimerService.instance.AmendTrigger(_cashBuyTimer, TimerService.instance.now, Simulator.instance.idleEndTime, HandleCashActions, false, true);
                }
                return;
            }

            availableCashActions.Clear();
            foreach (BaseInputAction action in _allCashActions) {
                
                action.Refresh();

                if (action.available) {
                    availableCashActions.Add(action);
                }
            }

            if (availableCashActions.Count > 0) {
                if (_scheduledCashNotifyReq == null) {
                    // Start and end are both the current time; the callback checks the list again,
                    // because a later refresh may have emptied it before the trigger fires.
                    _scheduledCashNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyCashAvailableAction, false);
                    _scheduledCashNotifyReq.id = "CASH";
                } else {
                    TimerService.instance.AmendTrigger(_scheduledCashNotifyReq, TimerService.instance.now, TimerService.instance.now, NotifyCashAvailableAction, false, true);
                }
            }

            // Rescheduling from the current time keeps the interval between cash checks at
            // cashBuyWaitSeconds.
            if (_cashBuyTimer != null) {
                TimerService.instance.AmendTrigger(_cashBuyTimer, TimerService.instance.now, TimerService.instance.now.AddSeconds(Simulator.instance.settings.cashBuyWaitSeconds), HandleCashActions, false, true);
            }
        }

        /// <summary>
        /// Runs for character additions and for upgrades of hooked characters; the argument is read
        /// only to label a new trigger.
        /// </summary>
        private void HandleCharacterChanged(IUpgradeable upgraded) {

            availableCharacterReqActions.Clear();
            foreach (BaseInputAction action in _allCharacterReqActions) {

                action.Refresh();

                if (action.available) {
                    availableCharacterReqActions.Add(action);
                }
            }

            if (availableCharacterReqActions.Count > 0) {
                if (_scheduledCharacterNotifyReq == null) {
                    _scheduledCharacterNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyCharacterReqAvailableAction, false);
                    // The id is set only when the request is created, so after that it keeps
                    // naming the character that first caused it.
                    _scheduledCharacterNotifyReq.id = "CHARACTER CHANGED: " + upgraded.GetDisplayName();
                } else {
                    TimerService.instance.AmendTrigger(_scheduledCharacterNotifyReq, TimerService.instance.now, TimerService.instance.now, NotifyCharacterReqAvailableAction, false, true);
                }
            }
        }

        /// <summary>
        /// Passes the added character on as the upgradeable that changed.
        /// </summary>
        private void HandleCharacterAdded(Character c) {
            HandleCharacterChanged(c);
        }

        /// <summary>
        /// Same pattern as the cash check, but driven by the card-change event instead of a timer.
        /// </summary>
        private void HandleCardsChanged() {

            availableCardActions.Clear();
            foreach (BaseInputAction action in _allCardActions) {

                action.Refresh();

                if (action.available) {
                    availableCardActions.Add(action);
                }
            }

            if (availableCardActions.Count > 0) {
                if (_scheduledCardNotifyReq == null) {
                    _scheduledCardNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyCardAvailableAction, false);
                    _scheduledCardNotifyReq.id = "CARDS";
                } else {
                    TimerService.instance.AmendTrigger(_scheduledCardNotifyReq, TimerService.instance.now, TimerService.instance.now, NotifyCardAvailableAction, false, true);
                }
            }
        }

        /// <summary>
        /// Availability comes from each action's Refresh; the user data and amount passed in are
        /// not read.
        /// </summary>
        private void HandleHashcoinsChanged(UserData userData, double amount) {

            availableHashcoinsActions.Clear();
            foreach (BaseInputAction action in _allHashActions) {

                action.Refresh();

                if (action.available) {
                    availableHashcoinsActions.Add(action);
                }
            }

            if (availableHashcoinsActions.Count > 0) {
                if (_scheduledHashcoinNotifyReq == null) {
                    _scheduledHashcoinNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyHashcoinAvailableAction, false);
                    _scheduledHashcoinNotifyReq.id = "HASHCOINS";
                } else {
                    TimerService.instance.AmendTrigger(_scheduledHashcoinNotifyReq, TimerService.instance.now, TimerService.instance.now, NotifyHashcoinAvailableAction, false, true);
                }
            }
        }

        /// <summary>
        /// Same refresh-and-schedule pattern as hashcoins, for actions with a liquor cost.
        /// </summary>
        private void HandleLiquorChanged(UserData data, double amount) {

            availableLiquorActions.Clear();
            foreach (BaseInputAction action in _allLiquorActions) {

                action.Refresh();

                if (action.available) {
                    availableLiquorActions.Add(action);
                }
            }

            if (availableLiquorActions.Count > 0) {
                if (_scheduledLiquorNotifyReq == null) {
                    _scheduledLiquorNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyLiquorAvailableAction, false);
                    _scheduledLiquorNotifyReq.id = "LIQUOR";
                } else {
                    TimerService.instance.AmendTrigger(_scheduledLiquorNotifyReq, TimerService.instance.now, TimerService.instance.now, NotifyLiquorAvailableAction, false, true);
                }
            }
        }

        /// <summary>
        /// Only the single claim-goal action is refreshed; a notification is scheduled only if it
        /// turned out available.
        /// </summary>
        private void HandleGoalReady(GoalTargetData goalTargetData) {

            claimGoalAction.Refresh();
            if (claimGoalAction.available) {
                if (_scheduledClaimGoalNotifyReq == null) {
                    _scheduledClaimGoalNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now, NotifyClaimGoalAvailableAction, false);
                    _scheduledClaimGoalNotifyReq.id = "GOAL";
                } else {
                    TimerService.instance.AmendTrigger(_scheduledClaimGoalNotifyReq, TimerService.instance.now, TimerService.instance.now, NotifyClaimGoalAvailableAction, false, true);
                }
            }
        }

        private void HandleNewSeasonStarted() {
            BuildPlayerActionsFromScratch();
        }

        /// <summary>
        /// Each collection moves the free-trunk notification to now plus the time until the next
        /// free crate, so it fires when that crate should be ready.
        /// </summary>
        private void HandleFreeCrateCollected() {

            if (_scheduledFreeTrunkNotifyReq == null) {
                _scheduledFreeTrunkNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now + UserData.current.timeUntilFreeCrate, NotifyFreeTrunkAvailableAction, false);
                _scheduledFreeTrunkNotifyReq.id = "TRUNK";
            } else {
                TimerService.instance.AmendTrigger(_scheduledFreeTrunkNotifyReq, TimerService.instance.now, TimerService.instance.now + UserData.current.timeUntilFreeCrate, NotifyFreeTrunkAvailableAction, false, true);
            }
        }

        /// <summary>
        /// Unlike the other groups, the video-ad notification is scheduled for the idle end time
        /// when the simulator is idle, and for now otherwise.
        /// </summary>
        private void HandleGlobalBonusChanged() {

            videoAdAction.Refresh();

            if (videoAdAction.available) {
                DateTime videoTime = TimerService.instance.now;
                if (Simulator.instance.isIdle) {
                    videoTime = Simulator.instance.idleEndTime;
                }
                if (_scheduledVideoAdNotifyReq == null) {
                    _scheduledVideoAdNotifyReq = TimerService.instance.CreateTrigger(TimerService.instance.now, videoTime, NotifyVideoAdAvailableAction, false);
                    _scheduledVideoAdNotifyReq.id = "VIDEO";
                } else {
                    TimerService.instance.AmendTrigger(_scheduledVideoAdNotifyReq, TimerService.instance.now, videoTime, NotifyVideoAdAvailableAction, false, true);
                }
            }
        }

        /// <summary>
        /// The count check skips the event if the list was emptied between scheduling and firing;
        /// the null check on the event skips it when nobody listens.
        /// </summary>
        private void NotifyCharacterReqAvailableAction()
        {
            if (null != onCharacterReqActionsAvailable
                && null != availableCharacterReqActions
                && 0 < availableCharacterReqActions.Count) {

                onCharacterReqActionsAvailable();
            }
        }

        /// <summary>
        /// Raised only when some cash action was available at the last cash check.
        /// </summary>
        private void NotifyCashAvailableAction() {
            if (null != onCashActionsAvailable
                && null != availableCashActions
                && 0 < availableCashActions.Count) {

                onCashActionsAvailable();
            }
        }

        /// <summary>
        /// Raised only when some card-cost action was available at the last card change.
        /// </summary>
        private void NotifyCardAvailableAction() {
             if (null != onCardActionsAvailable
                && null != availableCardActions
                && 0 < availableCardActions.Count) {

                onCardActionsAvailable();
            }
        }

        /// <summary>
        /// Raised only when some hashcoin-cost action was available at the last hashcoin refresh.
        /// </summary>
        private void NotifyHashcoinAvailableAction() {
            if (null != onHashcoinActionsAvailable
                && null != availableHashcoinsActions
                && 0 < availableHashcoinsActions.Count) {
                
                onHashcoinActionsAvailable();
            }
        }

        /// <summary>
        /// Raised only when some liquor-cost action was available at the last liquor change.
        /// </summary>
        private void NotifyLiquorAvailableAction() {
            if(null != onLiquorActionsAvailable
                && null != availableLiquorActions
                && 0 < availableLiquorActions.Count) {
                
                onLiquorActionsAvailable();
            }
        }

        /// <summary>
        /// Reads the availability from the last Refresh in HandleGoalReady; nothing is refreshed
        /// here.
        /// </summary>
        private void NotifyClaimGoalAvailableAction() {
            if (null != onClaimGoalActionAvailable
                && null != claimGoalAction
                && claimGoalAction.available) {

                onClaimGoalActionAvailable();
            }
        }

        /// <summary>
        /// Refreshes the trunk action before deciding, since the crate may have become ready only
        /// now that this timer fired.
        /// </summary>
        private void NotifyFreeTrunkAvailableAction() {
            freeTrunkAction.Refresh();

            // The idle check comes first: while idle the trigger is moved to the idle end time and
            // no event is raised, even if the trunk is available.
            if (Simulator.instance.isIdle) {
                TimerService.instance.AmendTrigger(
                    _scheduledFreeTrunkNotifyReq, 
                    TimerService.instance.now, 
                    Simulator.instance.idleEndTime, 
                    NotifyFreeTrunkAvailableAction, 
                    false, 
                    true);
            } else if (null != onFreeTrunkActionAvailable
                && null != freeTrunkAction
                && freeTrunkAction.available) {

                onFreeTrunkActionAvailable();
            }
        }

        /// <summary>
        /// Does not refresh; it uses the availability found when HandleGlobalBonusChanged scheduled
        /// this trigger, which for an idle schedule is the value from before the idle period.
        /// </summary>
        private void NotifyVideoAdAvailableAction() {
            if (null != onVideoAdAvailable
                && null != videoAdAction
                && videoAdAction.available) {

                onVideoAdAvailable();
            }
        }
    }
}
