/*
 * Plays the off-season upgrade reveal for either a business or a character. Setup places a
 * mirrored copy of the business prefab in the dialog, sets its animator to a starting level and
 * starts one of two coroutines. The character overload fills in the character art and then hands
 * off to the business Setup. Each coroutine waits _delayBeforeDisplay, then plays sparkles, sound
 * and one floating text per upgrade perk. It then waits _delayBeforeClose, invokes the caller's
 * callback and unlocks taps, so taps and the back button close the dialog only after that point.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections;

public class OffSeasonUpgradeDialog : DialogBase {
    [SerializeField]
    Transform _businessContainer;
    [SerializeField]
    Transform _businessIcon;
    [SerializeField]
    GameObject _characterIconContainer;
    [SerializeField]
    Transform _characterIcon;
    [SerializeField]
    TextMeshProUGUI _businessDialog;
    [SerializeField]
    Animator _businessSparkles;
    [SerializeField]
    UpgradeFloatingText _upgradeFloatingText;
    [SerializeField]
    Image _characterImage;
    [SerializeField]
    float _delayBeforeDisplay;
    [SerializeField]
    float _delayBeforeClose;
    [SerializeField]
    GameObject _continueButton;
    Business _business;
    Character _character;
    Animator _businessAnimator;
    BusinessUpgradePanelItem _businessUpgradePanelItem;
    /// <summary>
    /// Gate for HandleTap: false from Setup until HandlePresentationComplete runs at the end of the
    /// active coroutine, so earlier taps and back presses are ignored.
    /// </summary>
    bool _tapsActive;

    event Action _callBack;
    /// <summary>
    /// Business entry point. When isCharacterUpgrade is false, the coroutine calls methods on
    /// businessUpgradePanelItem, so callers must supply one. When it is true, _character must
    /// already be set, which the Character overload does.
    /// </summary>
    public void Setup(Business business, BusinessUpgradePanelItem businessUpgradePanelItem = null, bool isCharacterUpgrade = false, Action callBack = null)
    {
        _business = business;
        _callBack = callBack;
        _businessUpgradePanelItem = businessUpgradePanelItem;
        _businessIcon.GetComponent<Image>().sprite = _business.businessData.smallIconSprite;
        _businessDialog.text = _business.businessData.businessOffSeasonUpgradeDialog.GetLocalized();
        _tapsActive = false;
        _continueButton.SetActive(false);

        if (!isCharacterUpgrade)
        {
            _characterImage.gameObject.SetActive(false);
            _characterIconContainer.SetActive(false);
        }

        GameObject businessObject = Instantiate(_business.businessData.businessPrefab);
        businessObject.transform.SetParent(_businessContainer, false);
        businessObject.transform.position = _businessContainer.position;
        // Negating only the X scale mirrors the building horizontally without changing its size,
        // e.g. a scale of (1,1,1) becomes (-1,1,1).
        businessObject.transform.localScale = Vector3.Scale(businessObject.transform.localScale, new Vector3(-1, 1, 1));
        RectTransform businessRectTransform = businessObject.transform as RectTransform;
        // The ratio is read from the prefab's own rect before the fitter is added, so FitInParent
        // fits the building inside the container without distorting it; a 300 by 150 rect gives a
        // ratio of 2.
        float ratio = businessRectTransform.rect.width / businessRectTransform.rect.height;
        businessObject.AddComponent<AspectRatioFitter>();
        businessObject.GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.FitInParent;
        businessObject.GetComponent<AspectRatioFitter>().aspectRatio = ratio;

        BusinessSign[] businessSigns = businessObject.GetComponentsInChildren<BusinessSign>();
        for (int i = 0; i < businessSigns.Length; i++)
        {
            businessSigns[i].SetSign(MapPanelItem.BusinessOrientation.Right);
        }

        _businessAnimator = businessObject.GetComponent<Animator>();
        // The character path shows the building already at its current level. The business path
        // starts one level lower so that the coroutine can switch the animator to the new level.
        if (isCharacterUpgrade)
        {
            _businessAnimator.SetInteger("Level", _business.cardUpgradeLevel);
            StartCoroutine(UpgradeCharacterCoroutine());
        }
        else
        {
            _businessAnimator.SetInteger("Level", _business.cardUpgradeLevel - 1);
            StartCoroutine(UpgradeBusinessCoroutine());
        }

        // turn off sign and card indicator
        BusinessFootprintImage[] businessFootprintImages = businessObject.GetComponentsInChildren<BusinessFootprintImage>();
        // This runs after StartCoroutine returns, which happens at the coroutine's first wait, so
        // the footprints are off before any upgrade effect plays.
        for (int i = 0; i < businessFootprintImages.Length; i++)
        {
            businessFootprintImages[i].TurnOff();
        }
	}
    /// <summary>
    /// Character entry point: resolves the business this character upgrades, enables and fills the
    /// character art, then runs the shared Setup in character mode with no panel item.
    /// </summary>
    public void Setup(Character character, Action callBack = null)
    {
        _character = character;
        Business business = UserData.current.GetBusinessFromBusinessData(_character.characterData.upgradeBusinessData);
        _business = business;

        _characterImage.gameObject.SetActive(true);
        _characterIconContainer.SetActive(true);
        _characterImage.sprite = character.characterData.smallSprite;
        _characterImage.preserveAspect = true;
        _characterIcon.GetComponent<Image>().sprite = character.characterData.headSprite;
        Setup(business, null, true, callBack);
    }

    IEnumerator UpgradeBusinessCoroutine()
    {
        yield return new UnityEngine.WaitForSeconds(_delayBeforeDisplay);

        // After the delay the animator moves from the previous level to the current one with the
        // upgrade flags set, which visibly upgrades the building.
        _businessAnimator.SetBool("IsUpgrade", true);
        _businessAnimator.SetBool("CanShowUpgrade", true);
        _businessAnimator.SetInteger("Level", _business.cardUpgradeLevel);
        _businessSparkles.SetTrigger("Sparkle");

        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(
            SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.sparkleEffect.asset, 1f
        );

        // Floating Text
        System.Collections.Generic.List<UpgradePerkType> upgradePerkTypes = _business.GetUpgradePerkTypes();
        for (int i = 0; i < upgradePerkTypes.Count; i++)
        {
            _upgradeFloatingText.Run(_business, upgradePerkTypes[i], null);
        }

        // store bonus text update
        _businessUpgradePanelItem.UpdateText();
        // Waits for the panel item's own image update to finish before the close delay starts.
        yield return StartCoroutine(_businessUpgradePanelItem.UpdateBusinessImageInScreen());

        yield return new UnityEngine.WaitForSeconds(_delayBeforeClose);
        // The callback runs before taps are enabled, so it fires whether or not the player
        // dismisses the dialog afterwards.
        if (_callBack != null)
        {
            _callBack();
        }

        HandlePresentationComplete();
    }

    void HandlePresentationComplete()
    {
        _continueButton.gameObject.SetActive(true);
        _tapsActive = true;
    }

    protected override void HandleBackButtonPressed() 
    {
        HandleTap();
    }

    public void HandleTap()
    {
        if (_tapsActive)
        {
            Close();
        }
    }

    /// <summary>
    /// The building is not re-animated here; only sparkles, sound and the character's perk texts
    /// play, using the _character set by the Character overload.
    /// </summary>
    IEnumerator UpgradeCharacterCoroutine()
    {
        yield return new UnityEngine.WaitForSeconds(_delayBeforeDisplay);

        _businessSparkles.SetTrigger("Sparkle");

        // Sound
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(
            SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.sparkleEffect.asset, 1f
            );

        // Floating Text
        System.Collections.Generic.List<UpgradePerkType> upgradePerkTypes = _character.GetUpgradePerkTypes();
        for (int i = 0; i < upgradePerkTypes.Count; i++)
        {
            _upgradeFloatingText.Run(_character, upgradePerkTypes[i], null);
        }

        yield return new UnityEngine.WaitForSeconds(_delayBeforeClose);
        if (_callBack != null)
        {
            _callBack();
        }

        HandlePresentationComplete();
    }
}
