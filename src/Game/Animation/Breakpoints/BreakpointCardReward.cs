/*
 * Animates a card reward from a breakpoint sequence. Setup picks the icon, card back and HUD
 * destination depending on whether the card type belongs to a character or a business. A timer
 * trigger then fires after the action delay and the card curves toward the matching screen button.
 * Near arrival it makes that button glow and plays the card sound. At the end it removes its
 * sequence from the map screen and destroys itself.
 */
using System.Collections;
using SoltaVex;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

public class BreakpointCardReward:BreakpointRewardBase
{    
    [SerializeField]
    private Image _iconImage;

    [SerializeField]
    private Image _cardBackImage;

    private bool _cardIsCharacter;

    protected override void CreateTrigger(BreakpointSequenceData sequence)
    {
        var now = TimerService.instance.now;
        // The trigger fires _actionDelay seconds after now and calls OnTriggerComplete, which
        // starts the move.
        _eventTrigger = TimerService.instance.CreateTrigger(now, now.AddSeconds(_actionDelay), OnTriggerComplete, false);
        _eventTrigger.id = "BREAKPOINT CARD CONSTRUCT: " + _sequence.crateReward.GetRewardName();
    }

    protected override void OnSetup(BreakpointSequenceData sequence)
    {
        var cardData = _sequence.crateReward as CardCrateItemData;

        var character = UserData.current.GetCharacterForCardType(cardData.GetCardType());
        // Character cards are checked first; a card type is looked up as a business only when no
        // character matches it.
        if (character != null)
        {
            _cardIsCharacter = true;
            _iconImage.sprite = character.characterData.upgradeCardData.icon;

            _moveTowardsPosition = HudManager.instance.characterScreenButtonTransform.position;
            _cardBackImage.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetCardBackingMiniForRarity(cardData.GetRarity());
        }
        else
        {
            var business = UserData.current.GetBusinessForCardType(cardData.GetCardType());
            if (business != null)
            {
                _cardIsCharacter = false;
                _iconImage.sprite = business.businessData.smallIconSprite;

                _moveTowardsPosition = HudManager.instance.businessScreenButtonTransform.position;
                _cardBackImage.sprite = Singleton<DataManager>.instance.coreConfigurationData.GetCardBackingMiniForBusinesses();
            }
        }
        
        // We need to use a custom shader that draws the text over the "mask" of cardbottom.  This must be setup in the
        // prefab in the first place so Unity can archive and return the primary cardbottom sprite
        // (so we still have our atlas support!) - the canvas must also be in WorldSpace.
        _amountText.fontMaterial.shader = Shader.Find(_amountText.fontMaterial.shader.name);
            
        _amountText.text = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(_sequence.rewardAmount, true));
    }

    protected override void OnTriggerComplete()
    {
        if (_eventTrigger != null)
        {
            // Movement starts only when a trigger was created, and the coroutine is kept in
            // _moveCoroutine.
            _moveCoroutine = StartCoroutine(Move());
        }
    }

    protected override IEnumerator Move()
    {
        // Keeping the world position while reparenting to the HUD lets the card leave its old
        // parent without jumping on screen.
        transform.SetParent(HudManager.instance.transform, true);

        _animator.SetTrigger("ScaleDown");

        // The sign of the horizontal gap picks the curve's starting direction: a target at x 5
        // from x 2 gives +1, so the card bends right first. Mathf.Sign returns 1 for a zero gap.
        var sign = Mathf.Sign(_moveTowardsPosition.x - transform.position.x);
        StartCoroutine(
            Auto.CurveToWorld(
                transform, 
                Vector2.right * sign, 
                _moveTowardsPosition, 
                _moveDuration, 
                Ease.Linear));

        // Stops 0.25 s before arrival so the glow and sound start as the card lands; the later
        // 0.25 s wait brings the total to _moveDuration before cleanup.
        yield return new WaitForSeconds(_moveDuration - 0.25f);
        if (_cardIsCharacter)
        {
            HudManager.instance.PlayCharacterButtonGlow();
            Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.cardHittingHUD.asset);
        }
        else
        {
            HudManager.instance.PlayBusinessButtonGlow();
            Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.cardHittingHUD.asset);
        }
        yield return new WaitForSeconds(0.25f);
        ScreenManager.instance.mapScreen.RemoveBreakpointSequenceData(_sequence);
        Destroy(gameObject);
    }
}
