/*
 * Store card for a timed free trunk. Setup fills the name, art, and maximum card and liquor texts
 * from the crate data. Refresh then chooses between a claim button and a countdown: the trunk is
 * claimable once the user's last crate collect time plus the configured interval has passed,
 * compared against TimerService time. While waiting, a coroutine updates the progress bar and
 * timer text each second and calls Refresh when the wait ends. Pressing a ready card opens a
 * CrateDialog with the crate contents and refreshes again when that dialog closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TimerTrunkCard : MonoBehaviour, IStoreTrunkCardDisplay
{
    [SerializeField]
    private Image _background;

    [SerializeField]
    private TextMeshProUGUI _cardQuantityText;

    [SerializeField]
    private TextMeshProUGUI _liquorQuantityText;

    [SerializeField]
    private TextMeshProUGUI _trunkNameText;

    [SerializeField]
    private Image _frameBackground;
    [SerializeField]
    private Image _trunkImage;

    [SerializeField]
    private Slider _progressBar;
    [SerializeField]
    private TextMeshProUGUI _timerText;
    [SerializeField]
    private GameObject _claimButton;
    /// <summary>
    /// Progress below this fraction is drawn as an empty bar; with 0.015, a trunk with 1% of its
    /// wait left shows 0.
    /// </summary>
    [SerializeField]
    [Range(0f, 1f)]
    private float _minPercentToShowProgress = 0.015f; //Minimum 1.5 percent

    [SerializeField]
    private Image _notificationImage;

    private SeasonData.SeasonalStoreCrateData _seasonalStoreCrateData = null;
    private System.Action<CrateData> _callback = null;
    /// <summary>
    /// Handle of the running countdown coroutine, or null when none runs; kept so Refresh and
    /// OnDestroy can stop it.
    /// </summary>
    private Coroutine _updateCoroutine = null;

    /// <summary>
    /// Must run before Refresh or OnScreenEnter, because those reach UpdateLiquorText, which reads
    /// the stored crate data.
    /// </summary>
    public void Setup(SeasonData.SeasonalStoreCrateData crate, System.Action<CrateData> callback)
    {
        _seasonalStoreCrateData = crate;
        _callback = callback;

        // Largest maximum quantity among the crate's liquor items, or 0 when it has none.
        string maxLiquorText = FormattingUtilities.GetFormattedNumber(this.GetLiquorReward(), false, true, 0);

        _liquorQuantityText.text = string.Format("Up to {0}", maxLiquorText);


        int maxCards = _seasonalStoreCrateData.crateData.numberOfRewards;
        _cardQuantityText.text = string.Format("x{0}", maxCards);
		_background.sprite = DataManager.instance.storeConfigurationData.GetTrunkPanelBackingFromTrunkType(_seasonalStoreCrateData.crateData.crateType);
		_trunkNameText.text = _seasonalStoreCrateData.crateData.displayName;		
		_frameBackground.sprite = DataManager.instance.coreConfigurationData.GetCardBackingMiniForCrateType(this._seasonalStoreCrateData.crateData.crateType);
		_trunkImage.sprite = DataManager.instance.coreConfigurationData.timedTrunkIcon.asset;

        int maxCardReward = 0;

        // The liquor and card texts set above are replaced here and by the GetMaxCards result
        // below.
        UpdateLiquorText();

        maxCardReward = _seasonalStoreCrateData.crateData.GetMaxCards();
        // A crate with no card rewards shows "0" rather than "Up to 0!".
        if (maxCardReward > 0)
        {
            _cardQuantityText.text = string.Format("Up to {0}!", maxCardReward);
        }
        else
        {
            _cardQuantityText.text = "0";
        }

		Refresh ();
    }

    #region UI Events

    public void OnScreenEnter()
    {
		Refresh ();
    }

    public void OnDestroy()
    {
        if (_updateCoroutine != null)
        {
            StopCoroutine(_updateCoroutine);
            _updateCoroutine = null;
        }
    }
    #endregion

    /// <summary>
    /// Stops any existing countdown first, so at most one FreeCrateUpdateSequence is started per
    /// call. If now is strictly after the last collect time plus the interval, it shows the claim
    /// button and notification. Otherwise it shows the bar and starts a fresh countdown.
    /// </summary>
    public void Refresh()
    {
        if (_updateCoroutine != null)
        {
            StopCoroutine(_updateCoroutine);
            _updateCoroutine = null;
        }

        System.DateTime lastCrateTime = UserData.current.lastCrateCollectTime;
        float intervalSeconds = DataManager.instance.storeConfigurationData.timerTrunkIntervalSeconds;

        if (TimerService.instance.now > lastCrateTime.AddSeconds(intervalSeconds))
        {
            _progressBar.gameObject.SetActive(false);
            _claimButton.SetActive(true);
            //Set notification image to active
            if (null != _notificationImage)
            {
                _notificationImage.gameObject.SetActive(true);
            }
        }
        else
        {
            _progressBar.gameObject.SetActive(true);
            _claimButton.SetActive(false);
            //Set notification image to false
            if (null != _notificationImage)
            {
                _notificationImage.gameObject.SetActive(false);
            }
            _updateCoroutine = StartCoroutine(FreeCrateUpdateSequence());
        }

		UpdateLiquorText ();
    }

    /// <summary>
    /// Always hides the notification image, while Refresh shows it whenever the trunk is claimable.
    /// </summary>
    public void UpdateNotifications()
    {
        //Notification image is not used for this card type
        if (null != _notificationImage)
        {
            _notificationImage.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Compares by reference and returns false when Setup has not run.
	/// </summary>
	public bool CompareCrateData(CrateData crateData)
	{
		return _seasonalStoreCrateData != null && _seasonalStoreCrateData.crateData == crateData;
	}

	public CrateData GetCrateData()
	{
		return _seasonalStoreCrateData != null ? _seasonalStoreCrateData.crateData : null;
	}

    /// <summary>
    /// Ticks once a second and reads the interval only once, at start. Progress is the fraction of
    /// the interval still remaining, so the bar drains toward 0: with a 3600 s interval and 900 s
    /// left, it is 0.25. When remaining reaches zero, it calls Refresh to show the claim button and
    /// ends.
    /// </summary>
    private IEnumerator FreeCrateUpdateSequence()
    {
        WaitForSeconds wait = new WaitForSeconds(1f);

        float interval = DataManager.instance.storeConfigurationData.timerTrunkIntervalSeconds;

		while(true)
		{
			TimeSpan remaining = UserData.current.lastCrateCollectTime.AddSeconds((double)interval) - TimerService.instance.now;

			if(remaining.TotalSeconds <= 0)
			{
				Refresh();
				yield break;
			}

			float progress = (float)remaining.TotalSeconds / interval;
			_progressBar.value = progress >= _minPercentToShowProgress ? progress : 0f;
			_timerText.text = FormattingUtilities.GetFormattedFriendlyTime(remaining);
			yield return wait;
		}
    }

	private void UpdateLiquorText()
	{
		// A crate with no liquor reward shows "0" rather than "Up to 0!".
		int maxLiquor = _seasonalStoreCrateData.crateData.GetMaxLiquor();
		if (maxLiquor > 0)
		{
			_liquorQuantityText.text = string.Format("Up to {0}!", maxLiquor);
		}
		else
		{
			_liquorQuantityText.text = "0";
		}
	}
    /// <summary>
    /// Walks the crate contents, skipping anything that is not a liquor item; an empty list gives
    /// 0.
    /// </summary>
    private double GetLiquorReward()
    {
        double maxValue = 0;
        foreach (WeightedCrateContents item in _seasonalStoreCrateData.crateData.contents)
        {
            LiquorsCrateItemData liquorItem = item.item as LiquorsCrateItemData;
            if (null != liquorItem)
            {
                double rewardAmount = liquorItem.GetMaxRewardQuantity();
                if (rewardAmount > maxValue)
                {
                    maxValue = rewardAmount;
                }
            }
        }

        return maxValue;
    }

	public void OnCardPressed()
	{
        // Ready when last collect time plus the interval, truncated to whole seconds, is at or
        // before now; otherwise the press does nothing.
        if (UserData.current.lastCrateCollectTime.Add(new TimeSpan(0, 0, (int)DataManager.instance.storeConfigurationData.timerTrunkIntervalSeconds)) - TimerService.instance.now <= TimeSpan.Zero)
        {
            ScreenManager.instance.ShowDialogAsync<CrateDialog>("CrateDialog", true, false, dialog =>
                {
                    dialog.Show(_seasonalStoreCrateData.crateData.GetCrateContents(), _seasonalStoreCrateData.crateData, "Store", _seasonalStoreCrateData.crateData.crateType.ToString(), false);

                    // Refresh on close makes the card re-read the collect time after the dialog.
                    dialog.onClosed += delegate (DialogBase closedDialog)
                    {
                        Refresh();
                    };

                });
        }
	}
}
