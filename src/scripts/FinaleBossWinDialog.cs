/*
 * The reward dialog opened by the fight's final sequence. Setup formats the description with the
 * boss's display name, shows each character image only if that character is unlocked, shows the
 * crate count for the given reward bar and switches the music. Claiming happens once: it disables
 * the button, gives PrizeAtTrunk to the prize item as a callback and starts its ToTrunk animation.
 * That callback closes this dialog, which in turn closes the fight dialog that listens to it.
 */
using SoltaVex.Core;
using SoltaVex;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

//This dialog shows you won the boss fight for the finale
public class FinaleBossWinDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _description = null;
    [SerializeField]
    private Image _julianImage = null;
    [SerializeField]
    [WeakReference]    
    private AssetReferenceCharacterData _mainCharDataJulian;
    [SerializeField]
    private Image _bubblesImage = null;
    [SerializeField]
    [WeakReference]    
    private AssetReferenceCharacterData _mainCharDataBubbles;
    [SerializeField]
    private Image _rickyImage = null;
    [SerializeField]
    [WeakReference]
    private AssetReferenceCharacterData _mainCharDataRicky;
    [SerializeField]
    private Image _crateImage = null;
    [SerializeField]
    private BossPrizeItem _prizeImage = null;
    [SerializeField]
    private TextMeshProUGUI _rewardCountText = null;
    [SerializeField]
    private Button _claimButton = null;

    /// <summary>
    /// A latch so the claim animation starts only once, whether from the button or the back key.
    /// </summary>
    private bool _claimed;

    //Set up the dialog
    public void Setup(FinaleBossData finaleBossData, int rewardLevel)
    {
        this._description.text = UILocalizationSettings.main.bossFinaleWinDialogContent.FormatLocalized(finaleBossData.bossCharacterData.displayName);

        // The unlock state is checked even when the image is not assigned; the null check only
        // guards the SetActive call.
        bool isJulianUnlocked = UserData.current.IsCharacterUnlocked(this._mainCharDataJulian.asset);
        if (null != this._julianImage)
        {
            this._julianImage.gameObject.SetActive(isJulianUnlocked);
        }

        bool isBubblesUnlocked = UserData.current.IsCharacterUnlocked(this._mainCharDataBubbles.asset);
        if (null != this._bubblesImage)
        {
            this._bubblesImage.gameObject.SetActive(isBubblesUnlocked);
        }

        bool isRickyUnlocked = UserData.current.IsCharacterUnlocked(this._mainCharDataRicky.asset);
        if (null != this._rickyImage)
        {
            this._rickyImage.gameObject.SetActive(isRickyUnlocked);
        }

        // rewardLevel indexes rewardBars directly; the fight dialog passes the last cleared bar,
        // or 0.
        var rewardCrate = finaleBossData.rewardBars[rewardLevel].rewardCrate;
        if (null != this._rewardCountText)
        {
            this._rewardCountText.text = rewardCrate.numberOfRewards.ToString();
        }

        AudioController.instance.PlayBackgroundMusic(DataManager.instance.audioConfigurationData.gameMusicLoop.asset);
        AudioController.instance.PlayStinger(DataManager.instance.audioConfigurationData.bossFightSuccess.asset, 1f, 0, 0, 0);

        AssetManager.Instance.LinkImageShaders(this._crateImage.gameObject);
    }

    //The prize is claimed, so show it at the trunk
    public void OnClaimButtonPressed()
    {
        if (false == this._claimed)
        {
            this._claimed = true;
            this._claimButton.interactable = false;

            // The dialog closes only when the prize item calls PrizeAtTrunk back, not at the
            // moment the button is pressed.
            this._prizeImage.Setup(this.PrizeAtTrunk);
            this._prizeImage.GetComponent<Animator>().SetTrigger("ToTrunk");
        }
    }

    protected override void HandleBackButtonPressed()
    {
        // The back key claims the reward instead of closing, so the reward can't be skipped.
        this.OnClaimButtonPressed();
    }

    private void PrizeAtTrunk()
    {
        this.Close();
    }
}
