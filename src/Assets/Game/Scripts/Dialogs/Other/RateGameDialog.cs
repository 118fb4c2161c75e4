/*
 * Asks the player to rate the game with stars. Setup greys out the rate button and resets the star
 * row, and tapping a star removes the grey. The rate button sends the rating as an event and opens
 * either the rating page or the feedback page. Closing sends a close event and opens
 * RateLaterDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SoltaVex.Services.Mentor;

public class RateGameDialog : DialogBase, IDuplicatable {
    [SerializeField]
    TextMeshProUGUI _rateGameTitle;
    [SerializeField]
    RateGameStars _rateGameStarsContainer;
    [SerializeField]
    TextMeshProUGUI _tapToRateText;
    [SerializeField]
    Button _rateButton;
    [SerializeField]
    TextMeshProUGUI _rateButtonText;

    public Button rateButton { get { return _rateButton; } }

    public void Setup() {
        _rateButton.GetComponent<Image>().material.SetFloat("_GrayscaleAmount", 1f);
        _rateGameTitle.text = DataManager.instance.uiLocalizationSettings.rateGameDialogTitle.GetLocalized();
        if (null != _rateGameStarsContainer) { 
            _rateGameStarsContainer.Setup(this); 
        }
        _tapToRateText.text = DataManager.instance.uiLocalizationSettings.rateGameTapToRate.GetLocalized();
        _rateButtonText.text = DataManager.instance.uiLocalizationSettings.rateGameButton.GetLocalized();
        Refresh();
    }


    void Refresh() {
        
    }

    public void OnRateButtonPressed() {
        int rating = _rateGameStarsContainer.currentRating;
        // currentRating stays -1 until a star has been tapped, so pressing rate with no star
        // chosen does nothing.
        if (rating < 0) {
            return;
        }
        Mentor.Instance.SendEvent(new ELRIRAActionEvent("RateGame", string.Format("{0}", rating)));
        // Ratings of 4 or 5 open the rating URL; ratings of 1 to 3 open the feedback URL.
        if (rating > 3) {
            Application.OpenURL(DataManager.instance.coreConfigurationData.androidRateUrl);
        } else {
            Application.OpenURL(DataManager.instance.coreConfigurationData.androidRateFeedbackUrl);
        }		
        Close();
    }

    public void OnRateStarPressed()
    {
        _rateButton.GetComponent<Image>().material.SetFloat("_GrayscaleAmount", 0f);
    }

	public bool IsReadyToDuplicate()
	{
		// True once the current state on layer 0 has played at least one full cycle, that is, once
		// normalizedTime has reached 1.
		return (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
	}

    public void OnCloseButtonPressed()
    {
        Close();
        Mentor.Instance.SendEvent(new ELRIRAActionEvent("RateGame", "close"));
        ScreenManager.instance.ShowDialogAsync("RateLaterDialog", true, false, null);
    }

	public GameObject CreateVisualDuplicate()
	{
		GameObject visualDuplicate = Instantiate(rateButton.gameObject);
		return visualDuplicate;
	}

    protected override void HandleBackButtonPressed() 
    {
        DimScreen dimScreen = ScreenManager.instance.effectsContainer.GetComponentInChildren<DimScreen>();
        // The back button is ignored while a DimScreen is present under the effects container or
        // while the opening animation is still running.
        if (dimScreen != null || !IsReadyToDuplicate())
        {
            return;
        }
        // Back button close event
        HandleCloseButtonPress();
    }
}
