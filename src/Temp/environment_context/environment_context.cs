using System.Collections.Generic;
using System;
using UnityEngine;
using SoltaVex.Core;
using SoltaVex.Services.Localization;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using SoltaVex.RalleTo.Utils;
using TMPro;
using UnityEngine.AI;
using SoltaVex.Services.Tutorial;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using SoltaVex.Services;
using SoltaVex.RalleTo.Threading.Tasks;
using SoltaVex.Services.Core;
using System.Threading.Tasks;
using Task = SoltaVex.RalleTo.Threading.Tasks.Task;
using System.Diagnostics.CodeAnalysis;
using UnityEngine.SceneManagement;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.RalleTo.Features.Input;

/// <summary>
/// Holds the ad bonus settings and manages the timed bonus granted for watching a video ad.
/// </summary>
[CreateAssetMenu]
public class AdBonusData : ScriptableObject {

	[SerializeField] private EconomyVariable _adBonus;
	[SerializeField] private EconomyModifier _adBonusModifier;
  [SerializeField] private LocalizableString  _adBonusDisplay;
  
    private TimerService.TimerEventRequest _timerRequest;

    public string adBonusDisplay { get { return _adBonusDisplay; } }

    public bool IsBonusActive() {
	  if(_timerRequest == null) {
          return false;
      }

	  return !_timerRequest.eventReady;
    }

	public TimerService.TimerEventRequest GetTimerRequest() {
		return _timerRequest;
    }

	public double GetBaseBonusValue() {
        return _adBonus.baseValue.storedValue;
    }

	public TimeSpan GetRemainingTime() {
		DateTime now = TimerService.instance.now;
		DateTime endTime = UserData.current.adBonusEndTime;

		// No bonus end time set
		if(endTime == DateTime.MinValue)
			return TimeSpan.Zero;

		return endTime - now;
    }

	public double GetBonusDuration() {
		return GetRemainingTime().TotalSeconds;
    }

    public string GetBonusText() {
        double bonusValue = _adBonus.Evaluate();
        return _adBonusModifier.FormatString(bonusValue);
    }

    public EconomyModifier GetBonusModifier() {
        return _adBonusModifier;
    }

    public void ActivateAdBonus() {			
        if (IsBonusActive() == false) {
			_adBonusModifier.Activate(null);
        }

		DateTime now = TimerService.instance.now;
        DateTime endTime = UserData.current.adBonusEndTime;

		if(_timerRequest != null) {
			TimerService.instance.AmendTrigger(_timerRequest, now, endTime, DeactivateAdBonus, false, true);
        }
		else {
			_timerRequest = TimerService.instance.CreateTrigger(now, endTime, DeactivateAdBonus, false);
            _timerRequest.id = "ACTIVATE AD BONUS";
        }

		if (UserData.current.notificationState.permissionRequested == true) {
			long duration = Convert.ToInt64(GetBonusDuration());
			LocalNotificationService.instance.ScheduleNotification("VideoAd", duration);
		}

		if(BaseGameController.instance != null) {
			BaseGameController.instance.user.userData.HandleGlobalBonusChanged();
        }
    }

	public void DeactivateAdBonus() {
        _adBonusModifier.Deactivate();
        _timerRequest = null;
        if (UserData.current != null) {
			UserData.current.adBonusEndTime = DateTime.MinValue;
			UserData.current.HandleGlobalBonusChanged();
        }
    }

    public void AdBonusSimulateTime(int seconds) {
        if (UserData.current.adBonusEndTime != DateTime.MinValue) {
            DateTime now = TimerService.instance.now;
            DateTime newEndTime = UserData.current.adBonusEndTime.AddSeconds(-seconds);

            UserData.current.adBonusEndTime = newEndTime;
            TimerService.instance.AmendTrigger(_timerRequest, now, newEndTime, DeactivateAdBonus, false, true);
        }
    }
}
/// <summary>
/// This dialog is responsible for showing the confirmation prompt before showing to the player
/// an ad to watch the video in exchange of a bonus.
/// </summary>

public class VideoAdConfirmDialog : DialogBase
{
	// ----------------------- public methods ---------------------------------
	/// <summary>
	/// Initializes this dialog so it is ready to be displayed to the user.
	/// </summary>
	/// <param name="adHandler">The handler of this dialog.</param>
	public void Initialize(IVideoAdHandler adHandler)
	{
		_adHandler = adHandler;
		_titleText.text = UILocalizationSettings.main.videoAdConfirmDialogTitle.GetLocalized();
		_contentHeaderText.text = UILocalizationSettings.main.videoAdConfirmDialogContentHeading.GetLocalized();
		_forText.text = UILocalizationSettings.main.videoAdConfirmDialogFor.GetLocalized();
		_okButtontext.text = UILocalizationSettings.main.videoAdConfirmDialogOKButton.GetLocalized();
	} // Initialize

	/// <summary>
	/// Handles the delayed request of the video by the user.
	/// </summary>
	public override void HandleCloseButtonPress()
	{
		_adHandler.OnVideoWatchDelayed();
		base.HandleCloseButtonPress();
	} // HandleCloseButtonPress

	/// <summary>
	/// Handles the request to watch the video ad by the user.
	/// </summary>
	public void HandleWatchButtonPressed()
	{
		_adHandler.OnVideoWatchStarted();
		Close();
	} // HandleWatchButtonPressed

	// ------------------------ member variables -------------------------
	[SerializeField] private TextMeshProUGUI _titleText;
	[SerializeField] private TextMeshProUGUI _contentHeaderText;
	[SerializeField] private TextMeshProUGUI _forText;
	[SerializeField] private TextMeshProUGUI _okButtontext;
	private IVideoAdHandler _adHandler;
} // VideoAdConfirmDialog
/// <summary>
/// Class that handles the display of the "Success" dialog when a video is successfully watched.
/// This dialog displays the maximum bonus time.
/// </summary>
public class VideoAdSuccessDialog : DialogBase
{
	// ------------------------ unity methods ------------------------
	private void Start()
	{
		_titleText.text = UILocalizationSettings.main.videoAdsSuccessDialogTitle;
		_profitsDoubledText.text = UILocalizationSettings.main.videoAdConfirmDialogProfitsDoubled;
		_maximumBonusText.text = UILocalizationSettings.main.videoAdSuccessDialogMaximumBonus;
		_okButtontext.text = UILocalizationSettings.main.videoAdsSuccessDialogOKButton;
		TimeSpan maxBonusTime = DataManager.instance.adMediationConfigurationData.maxBonusTime;
		_timerText.text = string.Format("{0:0}h", maxBonusTime.TotalHours);
	} // Start

	// ----------------------------- member variables ----------------------------------------------
	[SerializeField] private TextMeshProUGUI _titleText;
	[SerializeField] private TextMeshProUGUI _profitsDoubledText;
	[SerializeField] private TextMeshProUGUI _timerText;
	[SerializeField] private TextMeshProUGUI _maximumBonusText;
	[SerializeField] private TextMeshProUGUI _okButtontext;
} // VideoAdSuccessDialog
/// <summary>
/// Class responsible for displaying the prompt to the player indicating
/// the bonus that will be added when the video is watched and how much
/// bonus time remains.
/// </summary>
public class VideoAdWithBonusConfirmDialog : DialogBase
{
	// -------------------------- public methods -------------------------
	/// <summary>
	/// Initializes this dialog so it is ready to be displayed to the user.
	/// </summary>
	/// <param name="adHandler">The handler of this dialog.</param>
	public void Initialize(IVideoAdHandler adHandler)
	{
		_adHandler = adHandler;
		_titleText.text = UILocalizationSettings.main.videoAdConfirmDialogTitle;
		_profitsDoubledText.text = UILocalizationSettings.main.videoAdConfirmDialogProfitsDoubled;
		_watchAnotherVideoText.text = UILocalizationSettings.main.videoAdConfirmDialogWatchAnother;
		_watchButtonText.text = UILocalizationSettings.main.videoAdConfirmDialogAddHours;

		StartCoroutine(UpdateTimerCoroutine());
	} // Initialize
	

	/// <summary>
	/// Handles the delayed request of the video by the user.
	/// </summary>
	public override void HandleCloseButtonPress()
	{
		_adHandler.OnVideoWatchDelayed();
		base.HandleCloseButtonPress();
	}

	/// <summary>
	/// Handles the request for the ad by the user.
	/// </summary>
	public void HandleWatchButtonPressed()
	{
		_adHandler.OnVideoWatchStarted();
		Close();
	} // HandleWatchButtonPressed

	/// <summary>
	/// Coroutine responsible of updating the timer and slider on the prompt to indicate how much
	/// bonus time remains.
	/// </summary>
	private IEnumerator UpdateTimerCoroutine()
	{
		TimeSpan max = DataManager.instance.adMediationConfigurationData.maxBonusTime;
		while(true)
		{
			TimeSpan remaining = DataManager.instance.adBonusData.GetRemainingTime();
			_timerText.text = FormattingUtilities.GetFormattedFriendlyTime(remaining);
			_durationSlider.value = Convert.ToSingle(remaining.TotalSeconds / max.TotalSeconds);
			yield return new WaitForSeconds(1f);
		}
	} // UpdateTimerCoroutine


	// ------------------------- member variables -----------------------
	[SerializeField] private TextMeshProUGUI _titleText;
	[SerializeField] private TextMeshProUGUI _profitsDoubledText;
	[SerializeField] private TextMeshProUGUI _timerText;
	[SerializeField] private TextMeshProUGUI _watchAnotherVideoText;
	[SerializeField] private TextMeshProUGUI _watchButtonText;
	[SerializeField] private Slider _durationSlider;
	private IVideoAdHandler _adHandler;
} // VideoAdWithBonusConfirmDialog
/// <summary>
/// ScriptableObject used to hold boss specific information
/// </summary>
/// Boss information for each boss fight
[CreateAssetMenu(fileName="BossData", menuName="Scriptable Objects/Features/Boss Fights/Boss Data")]
public class BossData : ScriptableObject
{
	[SerializeField] private LocalizableString _displayName;
	[SerializeField, WeakReference] private AssetReferencePrefab _characterPrefabAssetReference;

    // Cached Images
	private Sprite _largeSprite;
	private Sprite _smallSprite;

	// Properties
    public string displayName { get { return _displayName; } }
    public GameObject characterPrefab { get { return _characterPrefabAssetReference.asset; } }
	public Sprite largeSprite {
		get {
			// If we haven't cached the sprite, do so.
            if (_largeSprite == null && _characterPrefabAssetReference != null && _characterPrefabAssetReference.asset != null) {
                // Look for the "large" label for the upsell mode.
                Transform largeUpsell = _characterPrefabAssetReference.asset.transform.FindChild("Large");
                if (largeUpsell != null) {
                    _largeSprite = largeUpsell.GetComponent<Image>().sprite;
                }
            }

            return _largeSprite;
        }
    }
	public Sprite smallSprite {
		get {
			// If we haven't cached the sprite, do so.
            if (_smallSprite == null && _characterPrefabAssetReference != null && _characterPrefabAssetReference.asset != null) {
                // Look for the "small" label for the upsell mode.
                Transform smallUpsell = _characterPrefabAssetReference.asset.transform.FindChild("Small");
                if (smallUpsell != null) {
                    _smallSprite = smallUpsell.GetComponent<Image>().sprite;
                }
            }

            return _smallSprite;
        }
    }


    [Header("BossEventDialog")]
    [SerializeField] private LocalizableString _description;    
    public LocalizableString description { get { return _description; } }

	[Header("BossFight")]
	[SerializeField] private int _bossHealth;
    public int bossHealth { get { return _bossHealth; } }

	[SerializeField] private int _bossFightDuration;
	public int bossFightDuration { get { return _bossFightDuration; } }

    [Header("Player Lost")] 
    [SerializeField] private LocalizableString _playerLostDescription;
    public LocalizableString playerLostDescription { get { return _playerLostDescription; } }
	
    [Header("Player Won")]
    [SerializeField] private LocalizableString _rickysDescription;
	public LocalizableString rickysDescription { get { return _rickysDescription; } }

	[SerializeField] private LocalizableString _juliansDescription;
	public LocalizableString juliansDescription { get { return _juliansDescription; } }

	[SerializeField] private LocalizableString _bubblesDescription;
	public LocalizableString bubblesDescription { get { return _bubblesDescription; } }
}
/// <summary>
/// Tip that moves to its final position after a delay once Move is called.
/// </summary>
public class BossFightTapTip : MonoBehaviour {
    [SerializeField] private float _disappearDelay = 3f;
    
    [SerializeField] private float _moveDuration = 1.0f;
    [SerializeField] private Vector2 _finalPosition = Vector2.zero;
    [SerializeField] private EaseType _easeType;

    private bool _isMoving;
    public bool isMoving { get { return _isMoving; } }

	public void Move() {
		if (isMoving == false) {
			_isMoving = true;
			StartCoroutine(MoveCoroutine());
		}
    }

    private IEnumerator MoveCoroutine() {
		if (_disappearDelay > 0f) {
			yield return new WaitForSeconds(_disappearDelay);
        }
		yield return StartCoroutine(Auto.MoveTo(transform, _finalPosition, _moveDuration, _easeType));
	}
}
/// <summary>
///  ScriptableObject used to hold Finale Boss specific data.
/// </summary>
/// Boss information for the Finale Boss
[CreateAssetMenu(fileName="FinaleBossData", menuName="Scriptable Objects/Features/Finale Boss/Finale Boss Data")]
public class FinaleBossData : ScriptableObject
{	

	/// RewardBar data - broken into object for inspector serialization
	[System.Serializable]
	public class RewardBar {
		[SerializeField] private double _barHealth;
		[SerializeField, WeakReference] private AssetReferenceCrateData _rewardCrateAssetReference;

        public double barHealth { get { return _barHealth;} }
        public CrateData rewardCrate {get { return _rewardCrateAssetReference.asset; }}
	}
	
	[SerializeField, WeakReference] private AssetReferenceCharacterData _bossCharacterDataAssetReference;
	[SerializeField] private float _duration;
	[HideInInspector, SerializeField] private List<RewardBar> _rewardBars;
	[SerializeField, WeakReference] private AssetReferencePlotPointSequenceData _plotPointDataAssetReference;
	
	// Properties
	public CharacterData bossCharacterData {get { return _bossCharacterDataAssetReference.asset; }}
    public float duration {get{ return _duration; }}
    public List<RewardBar> rewardBars {get { return _rewardBars; }}
    public PlotPointSequenceData plotPointData { get { return _plotPointDataAssetReference.asset; }}
}
