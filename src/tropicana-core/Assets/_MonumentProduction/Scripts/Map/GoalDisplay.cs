/*
 * Runs the map's season-goal HUD. It shows a row of checkbox flags for goals done this season,
 * three goal slots (easy, medium and hard), the season title and the gate for the end-of-season
 * boss fight. Setup subscribes once, guarded by _isSetup, to goal-service, user-data and
 * per-business events, and every handler leads into UpdateHud. Cleanup removes the same
 * subscriptions, so Setup can subscribe again afterwards. UpdateHud runs at most once per 0.2
 * seconds of real time. A call that arrives too early sets a flag, and Update polls that flag to
 * run the refresh once the interval has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GoalDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _topGoalSeasonText;
    [SerializeField] private GameObject _checkBoxPrefab;
    [SerializeField] private Transform _checkBoxContainer;
    [SerializeField] private Animator _animator;
    [SerializeField] private GoalDisplayItem _easyGoalItem;
    [SerializeField] private GoalDisplayItem _mediumGoalItem;
    [SerializeField] private GoalDisplayItem _hardGoalItem;
    [SerializeField] private GameObject _goalPanel;
    [SerializeField] private GameObject _cannotFightBossGroup;
    [SerializeField] private GameObject _canBossFightGroup;
    [SerializeField] private Button _bossFightButton;
    [SerializeField] private GameObject _goal;
    [SerializeField] private GameObject _topBar;
    [SerializeField] private GameObject _moreSeasonsComingBar;

    /// <summary>
    /// Number of checkbox flags currently built. UpdateHud rebuilds the row whenever the season's
    /// goalsUntilComplete differs from this value.
    /// </summary>
    private int _cachedTotalSeasonGoals;
    /// <summary>
    /// Toggle components of the built flags, indexed by goal position. After a rebuild its length
    /// equals _cachedTotalSeasonGoals.
    /// </summary>
    private Toggle[] _checkboxes;

    public Button bossFightButton
    {
        get { return _bossFightButton; }
    }

    /// <summary>
    /// Stops repeated Setup calls from adding duplicate event subscriptions. Cleanup resets it.
    /// </summary>
    private bool _isSetup;
    /// <summary>
    /// Subscribes to goal, currency, bonus, character, card, season and business events, refreshes
    /// the HUD, then plays the open animations on the panel and on each goal slot.
    /// </summary>
    public void Setup()
    {
        if (!_isSetup)
        {
            GoalService.instance.onHideGoal += HideGoal;
            GoalService.instance.onGoalReady += HandleGoalReady;
            GoalService.instance.onGoalCompleted += HandleGoalChange;
            // Only when goals exist does it ask the goal service to re-check requirements and
            // automate display, and show the top bar in place of the more-seasons-coming bar.
            if (GoalService.instance.hasCurrentGoals)
            {
                GoalService.instance.CheckGoalRequirements();
                GoalService.instance.AutomateDisplay(true);
                _topBar.gameObject.SetActive(true);
                _moreSeasonsComingBar.gameObject.SetActive(false);
            }
            UserData.current.onCashChanged += HandleUserValueChanged;
            UserData.current.onLiquorsChanged += HandleUserValueChanged;
            UserData.current.onGlobalBonusChanged += UpdateHud;

            UserData.current.onCharacterAdded += HandleCharacterAdded;
            UserData.current.cards.onCardsChanged += UpdateHud;
            UserData.current.onAscensionStarted += HandleNewSeason;

            // Business handlers attach per instance, so only businesses in the list at this moment
            // get them.
            foreach (Business business in UserData.current.businesses)
            {
                business.onAutoCollectPurchased += HandleBusinessChange;
                business.onUpgraded += HandleIUpgradableChange;
                business.onBusinessBuilt += HandleBusinessChange;
                business.onCustomersAdded += HandleBusinessChange;
            }       
            // UpdateHud normally runs first so the slots have goal data before SetState. If the
            // throttle defers it, slots that still have no data ignore the SetState calls below.
            UpdateHud();
            _animator.SetTrigger("GoalPanelOpen");
            _easyGoalItem.SetState("Opened");
            _mediumGoalItem.SetState("Opened");
            _hardGoalItem.SetState("Opened");
            _isSetup = true;
        }
    }

    /// <summary>
    /// Removes every subscription Setup made. It also clears each slot's goal data, so the next
    /// UpdateHud runs Setup again on all three slots. Removing a handler that was never added from
    /// a C# event has no effect.
    /// </summary>
    public void Cleanup()
    {
        GoalService.instance.onHideGoal -= HideGoal;
        GoalService.instance.onGoalReady -= HandleGoalReady;
        GoalService.instance.onGoalCompleted -= HandleGoalChange;
        UserData.current.onCashChanged -= HandleUserValueChanged;
        UserData.current.onLiquorsChanged -= HandleUserValueChanged;
        UserData.current.onGlobalBonusChanged -= UpdateHud;
        UserData.current.onCharacterAdded -= HandleCharacterAdded;
        UserData.current.cards.onCardsChanged -= UpdateHud;
        UserData.current.onAscensionStarted -= HandleNewSeason;
        foreach (Business business in UserData.current.businesses)
        {
            business.onAutoCollectPurchased -= HandleBusinessChange;
            business.onUpgraded -= HandleIUpgradableChange;
            business.onBusinessBuilt -= HandleBusinessChange;
            business.onCustomersAdded -= HandleBusinessChange;
        }
        _easyGoalItem.Cleanup();
        _mediumGoalItem.Cleanup();
        _hardGoalItem.Cleanup();
        _isSetup = false;
    }

    /// <summary>
    /// This handler and the five that follow ignore their parameters and only request a throttled
    /// HUD refresh.
    /// </summary>
    private void HandleCharacterAdded(Character obj)
    {
        UpdateHud();
    }

    private void HandleGoalReady(GoalTargetData obj)
    {
        UpdateHud();
    }

    private void HandleGoalChange(GoalTargetData obj)
    {
        UpdateHud();
    }

    private void HandleUserValueChanged(UserData user, double value)
    {
        UpdateHud();
    }

    private void HandleBusinessChange(Business obj)
    {
        UpdateHud();
    }

    private void HandleIUpgradableChange(IUpgradeable obj)
    {
        UpdateHud();
    }

    /// <summary>
    /// Setting the cached count to 0 makes UpdateHud destroy and rebuild the flag row for the new
    /// season, as long as the new count is not also 0.
    /// </summary>
    private void HandleNewSeason()
    {
        _cachedTotalSeasonGoals = 0;
        UpdateHud();
    }

    public void HideGoal()
    {
        _animator.SetTrigger("Hidden");
    }

    /// <summary>
    /// Measured with Time.realtimeSinceStartup, so the throttle is not affected by Time.timeScale.
    /// Example: an update at 5.00 s blocks refreshes until 5.20 s. A call at 5.10 s sets
    /// _updateHudWhenPossible, and Update runs the refresh on the first frame at or after 5.20 s.
    /// </summary>
    private float _lastHudUpdateTime;
    private float _timeBetweenHudUpdates = 0.2f;
    private bool _updateHudWhenPossible;

    /// <summary>
    /// Refreshes every HUD element from SeasonService, GoalService and UserData. Several calls
    /// within the throttle window collapse into one deferred refresh.
    /// </summary>
    public void UpdateHud()
    {
        if (Time.realtimeSinceStartup - _lastHudUpdateTime >= _timeBetweenHudUpdates)
        {
            // goalsUntilComplete sets the number of flags and gates the boss fight.
            // totalGoalsInSeason only decides whether the goal panel is shown.
            int totalSeasonGoals = SeasonService.instance.currentSeasonData.goalsUntilComplete;
            int totalGoalsInSeason = SeasonService.instance.currentSeasonData.totalGoalsInSeason;
            int currentGoal = UserData.current.goal;

            // Hidden once the user's goal index reaches the season total. Further down it is also
            // hidden when no slot has goal data.
            _goalPanel.SetActive(currentGoal < totalGoalsInSeason);

            //Refresh flag display
            if (_cachedTotalSeasonGoals == totalSeasonGoals)
            {
                //Just refresh isOn
                for (int i = 0; i < totalSeasonGoals; i++)
                {
                    // Example: with 5 flags and currentGoal 2, flags 0 and 1 are on and flags 2 to
                    // 4 are off.
                    _checkboxes[i].isOn = i < currentGoal;
                }
            }
            else
            {
                //Reinstantiate flags
                _checkboxes = new Toggle[totalSeasonGoals];

                // Each child is detached before Destroy because Destroy takes effect only at the
                // end of the frame. Without SetParent(null), childCount would never drop and this
                // loop would not end.
                while (_checkBoxContainer.childCount > 0)
                {
                    Transform child = _checkBoxContainer.GetChild(0);
                    child.SetParent(null);
                    Destroy(child.gameObject);
                }

                for (int i = 0; i < totalSeasonGoals; i++)
                {
                    var go = Instantiate(_checkBoxPrefab);
                    Toggle toggle = go.GetComponent<Toggle>();
                    _checkboxes[i] = toggle;
                    // A new flag's isOn is set only when true. Otherwise it keeps the prefab's
                    // default state.
                    if (i < currentGoal)
                    {
                        toggle.isOn = true;
                    }

                    // Passing false keeps the prefab's local layout values under the container
                    // rather than its world position.
                    go.transform.SetParent(_checkBoxContainer, false);
                }
                // Recorded only after every flag exists, so the next call with the same count
                // takes the cheaper isOn-only path.
                _cachedTotalSeasonGoals = totalSeasonGoals;
            }

            //Refresh Goals
            if (_easyGoalItem.goalTargetData == null ||
                _easyGoalItem.goalTargetData != GoalService.instance.easyGoalTargetData)
            {
                // A slot is set up again when it has no data or its data is no longer the
                // service's current easy goal (compared with !=). Cleanup clears the old data
                // first, so a slot that becomes empty is hidden with nothing attached. Otherwise
                // only its progress is refreshed.
                _easyGoalItem.Cleanup();
                if (GoalService.instance.easyGoalTargetData != null)
                {
                    _easyGoalItem.gameObject.SetActive(true);
                    _easyGoalItem.Setup(GoalService.instance.easyGoalTargetData);
                }
                else
                {
                    _easyGoalItem.gameObject.SetActive(false);
                }
            }
            else
            {
                _easyGoalItem.Refresh();
            }

            if (_mediumGoalItem.goalTargetData == null ||
                _mediumGoalItem.goalTargetData != GoalService.instance.mediumGoalTargetData)
            {
                // Same replace-or-refresh rule for the medium slot.
                _mediumGoalItem.Cleanup();
                if (GoalService.instance.mediumGoalTargetData != null)
                {
                    _mediumGoalItem.gameObject.SetActive(true);
                    _mediumGoalItem.Setup(GoalService.instance.mediumGoalTargetData);
                }
                else
                {
                    _mediumGoalItem.gameObject.SetActive(false);
                }
            }
            else
            {
                _mediumGoalItem.Refresh();
            }

            if (_hardGoalItem.goalTargetData == null ||
                _hardGoalItem.goalTargetData != GoalService.instance.hardGoalTargetData)
            {
                // Same replace-or-refresh rule for the hard slot.
                _hardGoalItem.Cleanup();
                if (GoalService.instance.hardGoalTargetData != null)
                {
                    _hardGoalItem.gameObject.SetActive(true);
                    _hardGoalItem.Setup(GoalService.instance.hardGoalTargetData);
                }
                else
                {
                    _hardGoalItem.gameObject.SetActive(false);
                }
            }
            else
            {
                _hardGoalItem.Refresh();
            }

            // When all three slots are empty, the panel is hidden whatever the goal-count check
            // above decided.
            if (GoalService.instance.easyGoalTargetData == null && GoalService.instance.mediumGoalTargetData == null&& GoalService.instance.hardGoalTargetData == null)
            {
                _goalPanel.SetActive(false);
            }

            // seasonIndex is zero-based, so index 0 is shown as season 1.
            _topGoalSeasonText.text = UILocalizationSettings.main.goalDisplaySeasonTitle.FormatLocalized(UserData.current.seasonIndex + 1);
            
            // Once the goal count reaches goalsUntilComplete, the title gets a completion suffix,
            // and the lines below swap the locked group for the boss-fight group and enable the
            // button. Example: with goalsUntilComplete 10, goal 9 keeps the button disabled and
            // goal 10 enables it.
            if (UserData.current.goal >= SeasonService.instance.currentSeasonData.goalsUntilComplete)
            {
                _topGoalSeasonText.text = string.Format("{0} Complete!", _topGoalSeasonText.text);
            }

            _cannotFightBossGroup.SetActive(UserData.current.goal < SeasonService.instance.currentSeasonData.goalsUntilComplete);
            _canBossFightGroup.SetActive(UserData.current.goal >= SeasonService.instance.currentSeasonData.goalsUntilComplete);

            _bossFightButton.interactable = UserData.current.goal >= SeasonService.instance.currentSeasonData.goalsUntilComplete;
            // The timestamp is taken after the work, so the 0.2 s gap counts from the end of this
            // refresh.
            _lastHudUpdateTime = Time.realtimeSinceStartup;
            
            // A season with no easy, medium or hard goals defined shows the more-seasons-coming
            // bar and hides the top bar and both boss groups, overriding the states set just
            // above.
            if (SeasonService.instance.currentSeasonData.easyGoals.Count == 0 &&
                SeasonService.instance.currentSeasonData.mediumGoals.Count == 0 &&
                SeasonService.instance.currentSeasonData.hardGoals.Count == 0)
            {
                _topBar.gameObject.SetActive(false);
                _cannotFightBossGroup.gameObject.SetActive(false);
                _canBossFightGroup.gameObject.SetActive(false);
                _moreSeasonsComingBar.gameObject.SetActive(true);
            }
            else
            {
                _moreSeasonsComingBar.gameObject.SetActive(false);
            }

        }
        else
        {
            // Deferred: Update picks this up once the interval has passed, so a burst of events
            // costs one refresh.
            _updateHudWhenPossible = true;
        }
    }

    private void Update()
    {
        // Runs the deferred refresh once, and clears the flag before calling so this branch does
        // not run again.
        if (_updateHudWhenPossible && Time.realtimeSinceStartup - _lastHudUpdateTime >= _timeBetweenHudUpdates)
        {
            _updateHudWhenPossible = false;
            UpdateHud();
        }
    }

    /// <summary>
    /// Set while the end-season dialog is opening or open, so a second dialog is not requested. It
    /// is also publicly settable.
    /// </summary>
    private bool _confirmingBossFight;

    public bool confirmingBossFight
    {
        get { return _confirmingBossFight; }
        set { _confirmingBossFight = value; }
    }

    /// <summary>
    /// Disables the button at once and opens the dialog only if no confirmation is in progress. The
    /// dialog loads asynchronously, and its onClosed handler re-enables the button and clears the
    /// flag. The flag is set before loading finishes, so presses during loading do nothing.
    /// </summary>
    public void HandleEndSeasonPressed()
    {
        _bossFightButton.interactable = false;
        if (!_confirmingBossFight)
        {
            _confirmingBossFight = true;
            ScreenManager.instance.ShowDialogAsync<EndSeasonDialog>("EndSeasonDialog", true, false,
                dialog =>
                {
                    dialog.Setup();
                    dialog.onClosed += closedDialog =>
                    {
                        _bossFightButton.interactable = true;
                        _confirmingBossFight = false;
                    };
                });
        }
    }

    /// <summary>
    /// Maps goal data back to the slot showing it, checking easy, medium and hard in that order.
    /// Returns null when no slot matches.
    /// </summary>
    public GoalDisplayItem GetGoalDisplayFromData(GoalTargetData goalData)
    {
        if (goalData == _easyGoalItem.goalTargetData)
        {
            return _easyGoalItem;
        }
        else if (goalData == _mediumGoalItem.goalTargetData)
        {
            return _mediumGoalItem;
        }
        else if (goalData == _hardGoalItem.goalTargetData)
        {
            return _hardGoalItem;
        }
        else
        {
            return null;
        }
    }

    public void SetGoalActive(bool state)
    {
        _goal.gameObject.SetActive(state);
    }
}
