/*
 * Fills the dialog offering extra boss-fight seconds for hash coins, and lets the player buy them.
 * The price comes from a cost table indexed by how many times time has already been added, so each
 * purchase can cost more. Setup must run before the dialog is shown.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AddTimeDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _titleText;

    [SerializeField]
    private TextMeshProUGUI _descriptionCostText;

    [SerializeField]
    private Button _buyButton;

    [SerializeField]
    private TextMeshProUGUI _buyButtonText;

    [SerializeField]
    private TextMeshProUGUI _noButtontext;

    #region Public Functions

    public void Setup()
    {
        _titleText.text = UILocalizationSettings.main.addTimeDialogTitle.GetLocalized();
        _descriptionCostText.text = UILocalizationSettings.main.addTimeDialogDescriptionText.FormatLocalized(DataManager.instance.bossConfigurationData.increaseBossFightSeconds, SeasonService.instance.currentSeasonData.finaleBossData.bossCharacterData.displayName);
        // The price is the cost-table entry at index addTimeCount. For example, with costs [10,
        // 25] and addTimeCount 1, the price is 25. The button is enabled only if the player holds
        // at least 25 coins.
        _buyButton.interactable = UserData.current.hashCoins >= DataManager.instance.bossConfigurationData.increaseBossFightTimeCosts[UserData.current.finaleBossState.addTimeCount];
        _buyButtonText.text = DataManager.instance.bossConfigurationData.increaseBossFightTimeCosts[UserData.current.finaleBossState.addTimeCount].ToString();
        _noButtontext.text = UILocalizationSettings.main.addTimeDialogNoButtonText.GetLocalized();
    }

    public void OnBuyButtonPressed()
    {
        // No balance check happens here. Whether this can be pressed depends only on the
        // interactable flag that Setup sets.
        UserData.current.finaleBossState.AddTime();

        Close();
    }
    #endregion
}
