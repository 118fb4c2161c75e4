/*
 * Presents a crate as a dialog, lets the player pry it open by dragging a crowbar, then reveals
 * and grants its rewards one at a time before closing. Show stores the items and picks
 * closed-crate art, either a sprite or an instantiated crate prefab. Update tracks the crowbar
 * drag until it passes the opening angle, then FinishCrateOpen starts the ShowItem coroutine,
 * either at once or via the prefab's Crate callback. Each ShowItem grants one entry, and
 * HandleButtonTapped first skips its animation, then advances. After the last entry it runs
 * CloseSequence, which updates crate counts and sends a TrunkOpenedEvent through Mentor. An
 * optional cash entry always comes before the listed items and does not consume an index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using SoltaVex.Services.Mentor;
using SoltaVex.Services.Mentor.Events;

public class CrateDialog : DialogBase, ICrateDialog
{
    public enum ChestArt
    {
        None,
        Bronze,
        Silver,
        Gold,
        Police01,
        Police02,
        Police03,
        Police04,
        Timed,
        Legendary
    }

	#region Public Variables
	/// <summary>
	/// Set when ShowItem reveals a character item; ClearAddedCharacter resets it and is passed as
	/// the callback to the character reveal in OnCloseSequence.
	/// </summary>
	public CharacterData newlyAddedCharacter
    {
        get
        {
            return _newlyAddedCharacter;
        }
    }
    #endregion
    #region Protected Variables
    /// <summary>
    /// Sprite view of the crate; it is hidden when Show instantiates a crate prefab in its place.
    /// </summary>
    [SerializeField]
    protected Image _trunkIcon;
	/// <summary>
	/// When non-null, Update triggers this object's "Opening" animation and its Crate component
	/// calls FinishCrateOpen, instead of swapping the sprite and starting the reveal directly.
	/// </summary>
	[SerializeField]
    protected GameObject _trunkObject;
	[SerializeField]
	protected Transform _crowbar;
	[SerializeField]
	protected GameObject _remaining;
	[SerializeField]
	protected TextMeshProUGUI _remainingText;
	[SerializeField]
    protected CurrencyGroup _currencyGroup;
    [SerializeField]
    protected CharacterCardGroup _characterCardGroup;
    [SerializeField]
    protected BusinessCardGroup _businessCardGroup;
    [SerializeField]
    protected NewCharacterGroup _newCharacterGroup;
    /// <summary>
    /// Hidden until the crate opens; its interactable flag is off while an entry is being revealed
    /// and is turned back on at the end of ShowItem.
    /// </summary>
    [SerializeField]
    protected Button _tapArea;
    /// <summary>
    /// Drives the reveal states; HandleButtonTapped reads the current state name to choose the
    /// matching "Final" trigger.
    /// </summary>
    [SerializeField]
    protected Animator _animator;
    /// <summary>
    /// Hint animation shown once the crate has stayed idle until _helperTimer drops below zero.
    /// </summary>
    [SerializeField]
    protected Animator _helper;
    [SerializeField]
    protected EventTrigger _crowBarEventTrigger;
    [SerializeField]
    protected TextMeshProUGUI _cardQuantityText;
    [SerializeField]
    protected GameObject _crateContinueButton;

    protected Character _charInCrate = null;
    protected CrateData _crateData;
    protected List<CrateItemDataBase> _items;
    /// <summary>
    /// Position in _items of the entry now shown; it starts at the first item even when a cash
    /// entry is shown first.
    /// </summary>
    protected int _index;
    protected Vector3 _initialCrowBarRotation;
    /// <summary>
    /// True while the crowbar is held, or after a back-button request; Update promotes it to
    /// _isCrateOpen once the opening angle is reached.
    /// </summary>
    protected bool _isCrateOpening;
    protected bool _isCrateOpen;
    private bool _sourceIsIAP;
    protected bool _isHelperShowing = false;
    /// <summary>
    /// Set in Show when both cash bounds exist and the maximum evaluates above zero; _isCashShown
    /// then marks that this extra entry has been passed.
    /// </summary>
    protected bool _isFirstItemCash = false;
    protected bool _isCashShown = false;
    /// <summary>
    /// Entries not yet dismissed, cash included; for example, 3 items plus a cash entry gives 4.
    /// </summary>
    protected int _itemsRemaining = 0;
    /// <summary>
    /// True from the start of ShowItem until HandleAnimationComplete or a skipping tap clears it,
    /// so the first tap on an entry skips rather than advances.
    /// </summary>
    protected bool _isAnimationPlaying = false;
    /// <summary>
    /// Decremented by frame time in Update, so the helper appears about one second after the dialog
    /// starts updating if the crowbar is not in use.
    /// </summary>
    protected float _helperTimer = 1f;
    protected Coroutine _closeCoroutine;
    protected CharacterData _newlyAddedCharacter = null;
    protected string _sourceForMentor;
    protected string _subSourceForMentor;
    protected string _itemTypeForMentor;
    protected string _itemNameForMentor;
    protected double _cashRewardForMentor;
    /// <summary>
    /// One entry per revealed item in reveal order, including null results of GenerateReward; sent
    /// with the close event.
    /// </summary>
    protected List<CrateItemDataBase> _rewardListForMentor;
    /// <summary>
    /// Optional sprite sources; when the closed-crate source is set, Show skips the configured icon
    /// and the prefab path entirely.
    /// </summary>
    protected System.Func<Sprite> _getClosedCrateIcon;
    protected System.Func<Sprite> _getOpenCrateIcon;
    protected bool _backButtonOpenCrate = false;
    protected bool _readyForBackButton = false;
    #endregion

    /// <summary>
    /// Starting inactive keeps the dialog hidden until Show activates it.
    /// </summary>
    protected virtual void Awake()
    {
        gameObject.SetActive(false);
    }

    public void SetClosedCrateIconDelegate(System.Func<Sprite> func)
    {
        _getClosedCrateIcon = func;
    }

    public void SetOpenCrateIconDelegate(System.Func<Sprite> func)
    {
        _getOpenCrateIcon = func;
    }

    /// <summary>
    /// Call SetMentorItemType and SetMentorItemName before this when sourceIsIAP is true, since
    /// those values are used in place of the crate's own type and name when rewards are granted.
    /// </summary>
    public void Show(List<CrateItemDataBase> items, CrateData crateData, string sourceForMentor, string subSourceForMentor, bool sourceIsIAP = false)
    {
        gameObject.SetActive(true);

		_items = items;
        _crateData = crateData;
        _sourceForMentor = sourceForMentor;
        _subSourceForMentor = subSourceForMentor;
        _sourceIsIAP = sourceIsIAP;

        _rewardListForMentor = new List<CrateItemDataBase>();

        _remaining.SetActive(false);
        _crateContinueButton.SetActive(false);

        if (null != _crateData)
        {
            if (_getClosedCrateIcon != null)
            {
                _trunkIcon.sprite = _getClosedCrateIcon();
            }
            else
            {
                // Without a delegate, the configured icon is shown, and a configured prefab, if
                // any, replaces it. The prefab takes the icon's parent, sibling slot and position,
                // so it draws where the icon was.
                _trunkIcon.sprite = SoltaVex.Singleton<DataManager>.instance.coreConfigurationData.GetChestIconForType(_crateData.chestArt, true);

                var trunkObject = SoltaVex.Singleton<DataManager>.instance.coreConfigurationData.GetChestObjectForType(_crateData.chestArt, true);
                if (trunkObject != null)
                {
                    _trunkObject = GameObject.Instantiate(trunkObject);
                    if (_trunkObject != null)
                    {
                        _trunkObject.transform.SetParent(_trunkIcon.transform.parent, false);
                        _trunkObject.transform.SetSiblingIndex(_trunkIcon.transform.GetSiblingIndex());
                        _trunkObject.GetComponent<Animator>().SetTrigger("Closed");
                        // The Crate component is handed FinishCrateOpen, so the prefab's open
                        // animation decides when the first reward appears.
                        _trunkObject.GetComponent<Crate>().Setup(FinishCrateOpen);
                        _trunkObject.transform.position = _trunkIcon.transform.position;
                        _trunkIcon.gameObject.SetActive(false);
                    }
                }
            }
        }

        _isFirstItemCash = (null != _crateData.maximumCashReward && null != _crateData.minimumCashReward && _crateData.maximumCashReward.Evaluate() > 0d);

        _tapArea.gameObject.SetActive(false);

        // Pointer down and up on the crowbar start and cancel the drag that Update tracks.
        EventTrigger.Entry clickEvent = new EventTrigger.Entry();
        clickEvent.eventID = EventTriggerType.PointerDown;
        clickEvent.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
        _crowBarEventTrigger.triggers.Add(clickEvent);

        EventTrigger.Entry dragEvent = new EventTrigger.Entry();
        dragEvent.eventID = EventTriggerType.PointerUp;
        dragEvent.callback.AddListener((data) => { OnPointerUp((PointerEventData)data); });
        _crowBarEventTrigger.triggers.Add(dragEvent);

        // Kept so the crowbar can snap back to its starting angle on release or when it leaves the
        // allowed range.
        _initialCrowBarRotation = _crowbar.localRotation.eulerAngles;

        _itemsRemaining = _items.Count;
        if (_isFirstItemCash)
        {
            _itemsRemaining++;
        }
        _remainingText.text = string.Format("{0}", _itemsRemaining);

        // SetupInitialState runs after OnShow to prime the animator for the first entry.
        OnShow();
        SetupInitialState();
    }

	protected virtual void OnShow()
	{
		SoltaVex.Singleton<AudioController>.instance.PlayOneShot(SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.trunkAppears.asset, 1);
	}

    /// <summary>
    /// Chooses the "Init" trigger for the next entry in the same order ShowItem uses: the unshown
    /// cash entry first, then the item at _index, with Currency Init as the fallback. For a card, a
    /// CardCrateItemData is checked against the player's characters and then businesses, and a
    /// RandomCardCrateItemData always counts as a business card. If neither matches, no trigger
    /// fires.
    /// </summary>
    protected virtual void SetupInitialState()
    {
        if(_isFirstItemCash && !_isCashShown)
        {
            _animator.SetTrigger("Currency Init");
        }
        else if(_index < _items.Count && _items[_index].GetCrateContentType() == CrateContentType.Character)
        {
            _animator.SetTrigger("New Character Init");
        }
        else if (_index < _items.Count && _items[_index].GetCrateContentType() == CrateContentType.Card)
        {
            var characterCard = false;
            var businessCard = false;

            if (_items[_index] is CardCrateItemData)
            {
                characterCard = null != UserData.current.GetCharacterForCardType((_items[_index] as CardCrateItemData).card.cardType);
                businessCard = null != UserData.current.GetBusinessForCardType((_items[_index] as CardCrateItemData).card.cardType);
            }
            else if (_items[_index] is RandomCardCrateItemData)
            {
                businessCard = true;
            }

            if (characterCard)
            {
                _animator.SetTrigger("Character Card Init");
            }
            else if (businessCard)
            {
                _animator.SetTrigger("Business Card Init");
            }
        }
        else
        {
            _animator.SetTrigger("Currency Init");
        }
    }

    /// <summary>
    /// The unlocked character is copied to a local before the closure is created, because
    /// _charInCrate is cleared below, before the intro sequence calls back.
    /// </summary>
    protected override void OnClosed(DialogBase dialog)
    {
        base.OnClosed(dialog);
        if((null != _charInCrate) && (null != _crateData) && _crateData.showSwagScreenOnCharacterUnlocked)
        {
            CharacterData unlockedCharacter = _charInCrate.characterData;
            PlotPointDialog.ShowCharacterUnlockIntroSequence(unlockedCharacter, () =>
            {
                ScreenManager.instance.ShowScreen(ScreenID.Swag);
                ScreenManager.instance.swagScreen.ShowCharacterUnlock(unlockedCharacter);
            });
        }

        if (null != _closeCoroutine)
        {
            StopCoroutine(_closeCoroutine);
            _closeCoroutine = null;
        }
        _crateData = null;
        _charInCrate = null;
        _items = null;
    }

    public void ClearAddedCharacter()
    {
        _newlyAddedCharacter = null;
    }

    /// <summary>
    /// Ignored once the crate is open; otherwise it starts the drag that Update follows.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData data)
    {
        if (_isCrateOpen)
        {
            return;
        }

        _crowbar.localScale = Vector3.one;
        _isCrateOpening = true;
		SoltaVex.Singleton<AudioController>.instance.PlayOneShot(SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.crowBarPull.asset, 1);
    }

    protected virtual void Update()
    {
        _helperTimer -= Time.deltaTime;

        if (!_isCrateOpen && _isCrateOpening)
        {
            _crowbar.localScale = Vector3.one;

            #region Fix scalling
            // Only the vertical touch position steers the crowbar, because x is forced to the
            // screen's right edge; with no touch, the point is the bottom-right corner.
            Vector3 v = Vector3.zero;
            if (Input.touchCount > 0)
            {
                v = Input.GetTouch(0).position;
            }
            v.x = Screen.width;
            _crowbar.LookAt(Camera.main.ScreenToWorldPoint(v), Vector3.forward);
            // Keeps the crowbar in a band of angles. For example, with an initial z of 300 the
            // limit is 360 − 300 = 60, so any z below 60 or above 180 snaps back and flips the
            // sprite, leaving 60 to 180 allowed.
            if (_crowbar.localRotation.eulerAngles.z > 180f || _crowbar.localRotation.eulerAngles.z < 360f - _initialCrowBarRotation.z)
            {
                _crowbar.localRotation = Quaternion.Euler(_initialCrowBarRotation);
                _crowbar.localScale = new Vector3(-1f, 1f, 1f);
            }
            #endregion

            // The crate opens once z is between 90 and 180, or at once when the back button asked
            // for it, whatever the angle.
            if ((_crowbar.localRotation.eulerAngles.z >= 90f && _crowbar.localRotation.eulerAngles.z <= 180f) || _backButtonOpenCrate)
            {
                _isCrateOpening = false;
                _isCrateOpen = true;

                if (null != _trunkObject)
                {
                    _trunkObject.GetComponent<Animator>().SetTrigger("Opening");
                }
                else if (_getOpenCrateIcon != null)
                {
                    _trunkIcon.sprite = _getOpenCrateIcon();
                }
                else
                {
                    _trunkIcon.sprite = SoltaVex.Singleton<DataManager>.instance.coreConfigurationData.GetChestIconForType(_crateData.chestArt, false);
                }
                _tapArea.gameObject.SetActive(true);

                _crowbar.gameObject.SetActive(false);
                if(_isHelperShowing)
                {
                    _helper.SetTrigger("Hide");
                }

				_remaining.SetActive(true);
                SoltaVex.Singleton<AudioController>.instance.PlayOneShot(SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.trunkPop.asset, 1);

				// Input stays off until ShowItem finishes. With a prefab, the Crate callback
				// starts the reveal, so it is only started here for the sprite path.
				_tapArea.interactable = false;
                if(null == _trunkObject)
                {
                    FinishCrateOpen();
                }
            }
        }
        else if (!_isCrateOpen && !_isCrateOpening && _helperTimer < 0f && !_isHelperShowing && null != _animator)
        {
            _isHelperShowing = true;
            _helper.SetTrigger("Show");
        }

        base.Update();
    }

    /// <summary>
    /// Nothing happens until ShowItem has finished presenting an entry, and nothing happens again
    /// once the close sequence begins. A press before opening forces Update to open the crate on
    /// its next frame; a press after opening acts like a tap.
    /// </summary>
    protected override void HandleBackButtonPressed()
    {
        if(!_readyForBackButton)
        {
            return;
        }
        if (!_isCrateOpen)
        {
            _isCrateOpening = true;
            _backButtonOpenCrate = true;
        }
        else
        {
            HandleButtonTapped();
        }
    }

    /// <summary>
    /// Starts revealing whichever entry _isCashShown and _index currently select.
    /// </summary>
    private void FinishCrateOpen()
    {
        StartCoroutine(ShowItem());
    }

    /// <summary>
    /// Releasing before the opening angle cancels the drag and restores the crowbar's start pose.
    /// </summary>
    public virtual void OnPointerUp(PointerEventData data)
    {
        if (_isCrateOpening)
        {
            _isCrateOpening = false;
            _crowbar.localScale = new Vector3(-1f, 1f, 1f);
            _crowbar.localRotation = Quaternion.Euler(_initialCrowBarRotation);
        }
    }

    protected virtual IEnumerator ShowItem()
    {
		// Shows the count left after this entry; with 4 remaining it shows 3.
		_remainingText.text = string.Format("{0}", (_itemsRemaining - 1));

		_isAnimationPlaying = true;

        yield return new WaitForSeconds(.25f);

        // The cash amount is uniform between the evaluated bounds. For example, min 100, max 300
        // and Random.value 0.5 give 200, and a max below min gives 0.
        if (_isFirstItemCash && !_isCashShown)
        {
            double min = 0d;
            double max = 0d;
            if (null != _crateData.minimumCashReward)
            {
                min = _crateData.minimumCashReward.Evaluate();
            }
            if (null != _crateData.maximumCashReward)
            {
                max = _crateData.maximumCashReward.Evaluate();
            }

            var rewardQuantity = min;
            if(max < min)
            {
                rewardQuantity = 0d;
            }
            else
            {
                rewardQuantity = (Random.value * (max - min) + min);
            }

            _cashRewardForMentor = rewardQuantity;
            // For IAP sources, the strings set through SetMentorItemType and SetMentorItemName
            // label the grant; otherwise it is tagged "Crate Reward" with the crate's type and
            // name.
            if (_sourceIsIAP)
            {
                UserData.current.AddCurrency(UserData.Currency.Cash, rewardQuantity, true, _sourceForMentor, _subSourceForMentor, _itemTypeForMentor, string.Empty, _itemNameForMentor, string.Empty);
            }
            else
            {
                UserData.current.AddCurrency(UserData.Currency.Cash, rewardQuantity, true, "Crate Reward", _sourceForMentor, _crateData.crateType.ToString(), string.Empty, _crateData.name, string.Empty);
            }
            _currencyGroup.Setup(CrateContentType.Cash, ItemRarity.Common, rewardQuantity);
            _animator.SetTrigger("Currency");
			SoltaVex.Singleton<AudioController>.instance.PlayOneShot(SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.cardPresent.asset, 1);
		}
        else if (null != _items && _index < _items.Count)
        {
            // The reward is granted as soon as it is revealed, not when it is dismissed. A null
            // result is still logged, but nothing is shown, and the tap area is re-enabled anyway.
            var item = _items[_index].GenerateReward();
            _rewardListForMentor.Add(item);
            if (null != item)
            {
                var contentType = item.GetCrateContentType();
                var quantity = item.GetRewardItemQuantity();

                if(_sourceIsIAP)
                {
                    item.RewardPlayer(quantity, _sourceForMentor, _subSourceForMentor, _itemTypeForMentor, _itemNameForMentor);
                }
                else
                {
                    item.RewardPlayer(quantity, "Crate Reward", _sourceForMentor, _crateData.crateType.ToString(), _crateData.name);
                }

                switch (contentType)
                {
                    case CrateContentType.Character:
                    {
                        var character = UserData.current.GetCharacterFromCharacterData((item as CharacterCrateItemData).characterData);
                        _newCharacterGroup.Setup(item);
                        _animator.SetTrigger("New Character");
						SoltaVex.Singleton<AudioController>.instance.PlayOneShot(SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.fancyCardPresent.asset, 1);

						_charInCrate = character;
                        _newlyAddedCharacter = character.characterData;
                        break;
                    }
                    case CrateContentType.Card:
                    {
                        var characterCard = UserData.current.GetCharacterForCardType((item as CardCrateItemData).card.cardType);
                        var businessCard = UserData.current.GetBusinessForCardType((item as CardCrateItemData).card.cardType);

                        // A card tied to a character takes precedence over one tied to a business.
                        if (characterCard != null)
                        {
                            _characterCardGroup.Setup(item);
                            _animator.SetTrigger("Character Card");
                        }
                        else if (businessCard != null)
                        {
                            _businessCardGroup.Setup(item);
                            _animator.SetTrigger("Business Card");
                        }
                        if (null != _cardQuantityText)
                        {
                            var formattedQuantity = FormattingUtilities.GetFormattedNumber(quantity, true, false, 0);
                            _cardQuantityText.text = string.Format("x{0}", formattedQuantity);
                        }
						SoltaVex.Singleton<AudioController>.instance.PlayOneShot(SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.cardPresent.asset, 1);

						break;
                    }
                    case CrateContentType.Cash:
                    case CrateContentType.HashCoins:
                    case CrateContentType.Liquors:
                    {
                        _currencyGroup.Setup(contentType, item.GetRarity(), quantity);
                        _animator.SetTrigger("Currency");
						SoltaVex.Singleton<AudioController>.instance.PlayOneShot(SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.cardPresent.asset, 1);
						break;
                    }
                }
            }
        }
        // Both stay enabled until the player taps or presses back for this entry.
        _tapArea.interactable = true;
        _readyForBackButton = true;
    }

	/// <summary>
	/// Taps come in pairs per entry: the first skips the playing animation to its "Final" state,
	/// and the next advances. The order is cash, then each item by _index, then close. With an
	/// empty item list, the tap after the cash entry closes the dialog.
	/// </summary>
	public virtual void HandleButtonTapped()
    {
        if(!_isCrateOpen)
        {
            return;
        }
        if(_isAnimationPlaying)
        {
            _isAnimationPlaying = false;
            if(_animator.GetCurrentAnimatorStateInfo(0).IsName("Currency"))
            {
                _animator.SetTrigger("Currency Final");
            }
            else if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Character Card"))
            {
                _animator.SetTrigger("Character Card Final");
            }
            else if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Business Card"))
            {
                _animator.SetTrigger("Business Card Final");
            }
            else if (_animator.GetCurrentAnimatorStateInfo(0).IsName("New Character"))
            {
                _animator.SetTrigger("New Character Final");
            }

            // On the last entry, the continue button appears as soon as its animation ends or is
            // skipped.
            if (_itemsRemaining == 1)
            {
				_crateContinueButton.SetActive(true);
			}
        }
        else
        {
            _itemsRemaining--;

            // _index stays put here, so the first item follows the cash entry.
            if(_isFirstItemCash && !_isCashShown && _items.Count > 0)
            {
                _isCashShown = true;
                _tapArea.interactable = false;
                SetupInitialState();
                StartCoroutine(ShowItem());
            }
            else if (_index < _items.Count - 1)
            {
                _index++;
                _tapArea.interactable = false;
                SetupInitialState();
                StartCoroutine(ShowItem());
            }
            else
            {
                // Input and the back button are shut off so the close sequence cannot start twice.
                _tapArea.interactable = false;
                _readyForBackButton = false;
                _closeCoroutine = StartCoroutine(CloseSequence());
            }
        }
    }

    /// <summary>
    /// Ends the playing phase without a skip, so the next tap advances instead.
    /// </summary>
    public virtual void HandleAnimationComplete()
    {
        _isAnimationPlaying = false;
        if (_itemsRemaining == 1)
        {
            _crateContinueButton.SetActive(true);
        }
	}

    public void SetMentorItemType(string itemType)
    {
        _itemTypeForMentor = itemType;
    }

    public void SetMentorItemName(string itemName)
    {
        _itemNameForMentor = itemName;
    }

    /// <summary>
    /// The crate count change happens before OnCloseSequence, which later calls CloseCrate for the
    /// same crate type.
    /// </summary>
    protected IEnumerator CloseSequence()
    {
        UserData.current.AddCrate(_crateData.crateType, 1);

        yield return StartCoroutine(OnCloseSequence());
    }

    /// <summary>
    /// A new character starts its reveal without waiting for it; otherwise a short pause lets the
    /// last reveal settle. The event carries the cash amount from the cash entry and the list of
    /// revealed items.
    /// </summary>
    protected virtual IEnumerator OnCloseSequence()
    {
        if (_newlyAddedCharacter != null)
        {
            ScreenManager.instance.StartCharacterReveal(_newlyAddedCharacter, ClearAddedCharacter, true);
        }
        else
        {
            yield return new WaitForSeconds(.75f);
        }

        UserData.current.CloseCrate(_crateData.crateType);

        Mentor.Instance.SendEvent(new TrunkOpenedEvent(_sourceForMentor, _subSourceForMentor, _crateData.crateType.ToString(), _crateData.name, _cashRewardForMentor, _rewardListForMentor));

        Close();
        _closeCoroutine = null;
    }
}
