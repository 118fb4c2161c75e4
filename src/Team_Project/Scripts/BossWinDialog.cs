/*
 * Shows the result of a won boss fight: character-specific text from the boss data, that
 * character's large sprite and the blocked cash. Closing the dialog by any path pays out the
 * blocked cash as a loot explosion from the claim button and removes the boss event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BossWinDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _description;

    [SerializeField]
    private Image _characterImage;

    [SerializeField]
    private TextMeshProUGUI _cashAmount;

    [SerializeField]
    private Button _claimButton;
    #region Public Functions

    public void Setup(SpecialCharacter character, BossData boss)
    {
        // A character not listed here leaves the description text unchanged.
        switch (character)
        {
            case SpecialCharacter.Bubbles:
                _description.text = boss.bubblesDescription;
                break;
            case SpecialCharacter.Julian:
                _description.text = boss.juliansDescription;
                break;
            case SpecialCharacter.Ricky:
                _description.text = boss.rickysDescription;
                break;
        }

        foreach (var characterData in DataManager.instance.defaultCharacterDatas)
        {
            // Characters are matched by comparing the enum names as strings. If nothing matches,
            // the existing sprite is kept.
            if (characterData.specialCharacter.ToString() == character.ToString())
            {
                _characterImage.sprite = characterData.largeSprite;
                break;
            }
        }

        _cashAmount.text = FormattingUtilities.GetFormattedNumber(UserData.current.bossState.cashBlocked, true, true, 2, true);
    }

    public void OnClaimButtonPressed()
    {
        Close();
    }

    /// <summary>
    /// The payout happens on close, not on the button press. Any path that closes the dialog grants
    /// cashBlocked.
    /// </summary>
    protected override void OnClosed(DialogBase dialog)
    {
        LootExplosion.ExplodeCash(UserData.current.bossState.cashBlocked, _claimButton.transform.position, true, "Boss Fight", string.Empty, null, null, false);
        UserData.current.bossState.bossSpawningBusiness.RemoveBossEvent();
        base.OnClosed(dialog);
    }

    #endregion
}
