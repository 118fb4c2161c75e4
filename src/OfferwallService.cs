/*
 * Connects the game to the Trialpay offer wall SDK and tracks whether offers can be shown.
 * Initialize starts a coroutine that waits for a logged-in user ID, configures the SDK with that
 * ID or a configured test SID, and creates the offer wall event with this service as its status
 * listener. Status callbacks for that event set offersAreAvailable, ShowOffers fires the event
 * only when both initialization and availability hold, and closing that event opens a thanks
 * dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

using SoltaVex;

using Debug = UnityEngine.Debug;

using UnityEngine.SceneManagement;

/// <summary>
/// Wrapper for Trialpay.
/// </summary>
public class OfferwallService : ServiceBase, ITrialpayEventsDelegate, IEventStatusChangeListener
{
    private bool _isInitialized;
    private bool _offersAreAvailable;
    private TrialpayEvent _offerwallEvent;
    private static OfferwallService _instance;

    #region Properties

    /// <summary>
    /// True if initialized.
    /// </summary>
    public bool isInitialized
    {
        get
        {
            return _isInitialized;
        }
    }

    /// <summary>
    /// True if Trialpay thinks there are offers to be displayed.
    /// </summary>
    public bool offersAreAvailable
    {
        get
        {
            // Reads false until the coroutine finishes, even if a status callback arrived earlier.
            return _isInitialized && _offersAreAvailable;
        }
    }

    public static OfferwallService instance
    {
        get
        {
            return _instance;
        }
    }
    #endregion

    private void Awake()
    {
        // Stays null until an Awake runs; a later Awake replaces it.
        _instance = this;
    }

    #region Service Overrides
    public override void Initialize()
    {
        StartCoroutine(InitializeCoroutine());
    }
    #endregion

    #region Public API
    /// <summary>
    /// Shows the Trialpay offer wall, if possible.
    /// </summary>
    public void ShowOffers()
    {
        if (_isInitialized && _offersAreAvailable)
        {
            _offerwallEvent.Fire();
        }
    }
    #endregion

    #region Implementation
    /// <summary>
    /// Runs as a coroutine so Initialize returns at once; the SDK calls happen only after
    /// CanInitialize passes, and _isInitialized is set last so ShowOffers does nothing until the
    /// event exists.
    /// </summary>
    private IEnumerator InitializeCoroutine()
    {
        // Wait until BaseGameController is initialized and ready to go, can't proceed until  we've retrieved the user ID.
        yield return new WaitUntil(CanInitialize);

        Debug.LogWarning("About to initialize TrialPay");

        // Perform initialization of the Trialpay SDK.
        string appId = DataManager.instance.offerwallConfigurationData.appId;
        string eventName = DataManager.instance.offerwallConfigurationData.eventName;
        string uid = BaseGameController.instance.user.uid;

        // The test SID replaces the real user ID passed to SetSid.
        if (DataManager.instance.offerwallConfigurationData.useTestSid)
        {
            uid = DataManager.instance.offerwallConfigurationData.testSid;
        }

		Debug.LogFormat("Initializing w/ app ID: {0}", appId);
		Debug.LogFormat("Initializing w/ SID: {0}", uid);
		Debug.LogFormat("Initializing w/ event name: {0}", eventName);

        Trialpay.InitApp(appId);

        Trialpay.SetSid(uid);
        Trialpay.SetRewardsDelegate(this);
        Trialpay.SetEventsDelegate(this);

        // The callbacks below match events by name, so this name is what ties status and close
        // callbacks to the offer wall.
        _offerwallEvent = TrialpayEvent.CreateEvent(eventName);
        _offerwallEvent.SetOnStatusChangeListener(this);

        _isInitialized = true;
    }

    private bool CanInitialize()
    {
        // Checks each link so a missing controller, missing user or empty uid keeps the wait going
        // instead of throwing.
        return BaseGameController.instance != null && BaseGameController.instance.user != null && !string.IsNullOrEmpty(BaseGameController.instance.user.uid);
    }
    #endregion

    #region Event/Delegate Handling

    #region ITrialpayEventsDelegate
    void ITrialpayEventsDelegate.DidOpenEvent(TrialpayEvent tpEvent)
    {

    }
    
    void ITrialpayEventsDelegate.DidCloseEvent(TrialpayEvent tpEvent)
    {
        // Only the offer wall's own event, compared by name, opens the thanks dialog; null events
        // or closes before the event exists are ignored.
        if (tpEvent != null && _offerwallEvent != null && tpEvent.GetName() == _offerwallEvent.GetName())
        {
            ScreenManager.instance.ShowDialogAsync<OfferwallThanksDialog>("OfferwallThanksDialog", true, false, (dialog) =>
            {
                dialog.Setup();
            });
        }
    }
    
    void ITrialpayEventsDelegate.EventIsUnavailable(TrialpayEvent tpEvent)
    {
        Debug.LogWarningFormat("Trialpay event is unavailable: {0}", tpEvent != null ? tpEvent.GetName() : "(null)");
    }
    
    void ITrialpayEventsDelegate.OpenFlow(TrialpayEvent tpEvent, string flowId)
    {
        
    }
    #endregion ITrialpayEventsDelegate

    #region IEventStatusChangeListener
    void IEventStatusChangeListener.OnStatusChange(TrialpayEvent tpEvent, TPEventStatus status)
    {
        Debug.LogFormat("Event status changed: {0}, {1}", tpEvent != null ? tpEvent.GetName() : "(null)", status);

        if (tpEvent != null && _offerwallEvent != null && tpEvent.GetName() == _offerwallEvent.GetName())
        {
            // Any status other than AVAILABLE turns availability off.
            _offersAreAvailable = status == TPEventStatus.AVAILABLE;
            Debug.LogFormat("Trialpay availability changed: {0}", _offersAreAvailable);
        }
    }
    #endregion
    #endregion
}
