/*
 * Runs a HUD button that opens one screen, tracks whether that screen is unlocked, and shows
 * badges, selection sprites and a locked-message bubble. Start waits for game initialization and
 * then subscribes to goal completion and ascension, which both recompute _interactable and the
 * sprite through OnGoalCompleted. A click opens the screen, returns to the map if it is already
 * open, or plays the bubble's notify animation when locked. Shrink, Grow and the notification
 * methods act only when the ScreenID matches this button.
 */
using SoltaVex;
using SoltaVex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScreenButton : MonoBehaviour, ILootTarget, IDuplicatable
{
    [SerializeField] private Image _buttonImage = null;
    [SerializeField] private Sprite _normalSprite = null;
    [SerializeField] private Sprite _selectedSprite = null;
    [SerializeField] private Sprite _disabledSprite = null;
    [SerializeField] private Image _notificationImage = null;
    [SerializeField] ScreenID _screen = ScreenID.Title;
    [SerializeField] RectTransform _lootTarget = null;
    [SerializeField] TextMeshProUGUI _bubbleText = null;
    [SerializeField] Animator _bubbleAnimator = null;

    ScaleTransitionUI _scaleUI;
    Button _button;
    /// <summary>
    /// This stays false until the first OnGoalCompleted runs after initialization, so earlier
    /// clicks only trigger the bubble.
    /// </summary>
    bool _interactable;


    public ScreenID screen
    {
        get
        {
            return _screen;
        }
    }

    protected void Awake()
    {
        _notificationImage.gameObject.SetActive(false);
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnButtonClicked);
        _scaleUI = GetComponentInChildren<ScaleTransitionUI>();
    }

    private IEnumerator Start()
    {
        _bubbleAnimator.SetTrigger("Idle");
        // The subscriptions and the first unlock check wait until BaseGameController exists and
        // reports that it is initialized.
        yield return new WaitUntil(() => BaseGameController.instance != null && BaseGameController.instance.isInitialized);

        GoalService.instance.onGoalCompleted += OnGoalCompleted;
        UserData.current.onAscensionStarted += OnUserAscension;

        // Passing null only forces the first unlock evaluation; the handler ignores its argument.
        OnGoalCompleted(null);
    }



    private void OnDestroy()
    {
        // Each unsubscribe is guarded, so destruction still works when the service instance is
        // null.
        if (GoalService.instance != null)
        {
            GoalService.instance.onGoalCompleted -= OnGoalCompleted;
        }

        if (UserData.current != null)
        {
            UserData.current.onAscensionStarted -= OnUserAscension;
        }

        _lootTarget = null;
    }

    void OnButtonClicked()
    {
        if (_interactable)
        {
            if (ScreenManager.instance.currentScreenID == _screen)
            {
                ScreenManager.instance.ShowScreen(ScreenID.Map);
            }
            else
            {
                SoltaVex.Singleton<AudioController>.instance.PlayOneShot(SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.openMenu.asset);
                ScreenManager.instance.ShowScreen(_screen);
            }

        }
        else if (!_bubbleAnimator.GetCurrentAnimatorStateInfo(0).IsName("Notify"))
        {
            _bubbleAnimator.SetTrigger("Notify");
        }
    }


    /// <summary>
    /// Must be called from outside. It hooks affordability changes and evaluates the badge at once.
    /// </summary>
    public void Subscribe()
    {
        BadgeNotificationService.instance.OnAffordableItemChanged += AffordableItemChanged;
        CheckNotifications();
    }

    void AffordableItemChanged()
    {
        CheckNotifications();
    }

    /// <summary>
    /// Badges are driven here only for the BusinessUpgrade, Character and Store screens, and a
    /// badge shows only while the button can be used.
    /// </summary>
    void CheckNotifications()
    {
        if (_screen == ScreenID.BusinessUpgrade)
        {
            _notificationImage.gameObject.SetActive(BadgeNotificationService.instance.IsNotificationRegisteredForBusinessUpgradeScreen && _interactable);
        }
        else if (_screen == ScreenID.Character)
        {
            _notificationImage.gameObject.SetActive(BadgeNotificationService.instance.IsNotificationRegisteredForCharacterScreen && _interactable);
        }
        else if (_screen == ScreenID.Store)
        {
            _notificationImage.gameObject.SetActive(BadgeNotificationService.instance.IsNotificationRegisteredForStore && _interactable);
        }
    }

    private void OnGoalCompleted(GoalTargetData targetData)
    {
        _interactable = Singleton<DataManager>.instance.coreConfigurationData.CanHudButtonBeEnabled(_screen);
        if (_interactable)
        {
            _buttonImage.sprite = _normalSprite;
        }
        else
        {
            _buttonImage.sprite = _disabledSprite;
            int season = Singleton<DataManager>.instance.coreConfigurationData.GetHudButtonUnlockSeason(_screen);
            string message = Singleton<DataManager>.instance.uiLocalizationSettings.hudButtonUnlockMessage.GetLocalized();
            // The unlock season is shown plus one, so season 0 appears as 1 in the localized
            // message.
            _bubbleText.text = string.Format(message, season + 1);
        }
    }

    private void OnUserAscension()
    {
        // Ascension reruns the same unlock evaluation as a goal completion.
        OnGoalCompleted(null);
    }

    public void Shrink(ScreenID screenID)
    {
        if (screenID == _screen && _interactable)
        {
            _buttonImage.sprite = _normalSprite;
            _scaleUI.Shrink();
        }
    }

    public void Grow(ScreenID screenID)
    {
        if (screenID == _screen && _interactable)
        {
            _buttonImage.sprite = _selectedSprite;
            _scaleUI.Grow();
        }
    }

    public void ActivateNotification(ScreenID screenId)
    {
        if (screenId == _screen && _interactable)
        {
            _notificationImage.gameObject.SetActive(true);
        }
    }

    public void DeactivateNotification(ScreenID screenId)
    {
        // Unlike activation, this ignores _interactable, so a badge can be cleared while locked.
        if (screenId == _screen )
        {
            _notificationImage.gameObject.SetActive(false);
        }
    }

    public Rect GetLootTargetWorldRect()
    {
        return _lootTarget.GetWorldRect();
    }

    public void OnCollectableItemSpawned() { }

    public void DidCollect() { }

    public bool IsReadyToDuplicate()
    {
        return true;
    }

    public GameObject CreateVisualDuplicate()
    {
        // The copy clones the whole GameObject, including this component, so its own Awake and
        // Start run as well.
        GameObject instantiatedObject = Instantiate(gameObject);
        return instantiatedObject;
    }
}
