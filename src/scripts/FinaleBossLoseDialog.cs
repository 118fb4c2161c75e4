/*
 * Shown when the finale boss fight is lost. Setup sets the localized description and tip, shows
 * the boss's large sprite, switches the background music to the main game loop and plays a
 * stinger.
 */
using UnityEngine;
 using SoltaVex;
using TMPro;
using UnityEngine.UI;

//This dialog shows you lost the boss fight for the finale
public class FinaleBossLoseDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _losingDescription = null;
    [SerializeField]
    private Image _bossImage = null;
    [SerializeField]
    private TextMeshProUGUI _tip = null;
    
    //Set up the dialog
    public void Setup(FinaleBossData finaleBossData)
    {
        this._losingDescription.text = UILocalizationSettings.main.bossFinaleLoseDialogTitle.GetLocalized();
        this._bossImage.sprite = finaleBossData.bossCharacterData.largeSprite;
        
        this._tip.text = UILocalizationSettings.main.bossFinaleLoseDialogTip.GetLocalized();
        
        // Replaces the boss music that FinaleBossFightDialog started in its Setup.
        AudioController.instance.PlayBackgroundMusic(DataManager.instance.audioConfigurationData.gameMusicLoop.asset);
        AudioController.instance.PlayStinger(DataManager.instance.audioConfigurationData.bossFightSuccess.asset, 1f, 0, 0, 0);
    }
}
