/*
 * Dialog for upgrading one character: shows its rarity backing, art, level, card progress, liquor
 * cost and perk rows, then performs the upgrade or opens an upsell dialog. Show must be called
 * first; it stores the character and subscribes to cash changes and to the character's upgrades,
 * both removed in OnDestroy, before running Setup once and Refresh. Refresh rebuilds costs and
 * perk rows on every cash change or upgrade of this character. As an IDuplicatable it reports
 * ready once its opening animation has played and copies its upgrade button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;
using SoltaVex;
using SoltaVex.Screens;

public class UpgradeCharacterCardDialog : DialogBase, IDuplicatable
{
	public Button upgradeButton
	{
		get
		{
			return _upgradeButton;
		}
	}

	[SerializeField] private Image _background;
	[SerializeField] private TextMeshProUGUI _nameText;

	[SerializeField] private TextMeshProUGUI _rarityText;
	[SerializeField] private TextMeshProUGUI _levelText;
	[SerializeField] private Slider _progressBar;
	[SerializeField] private TextMeshProUGUI _progressText;
	[SerializeField] private Image _characterImage;

	[SerializeField] private Image _affectsBusinessImage;

	[SerializeField] private GameObject _upgradePerkItemPrefab;
	[SerializeField] private Transform _upgradePerkItemContainer;

	[SerializeField] private TextMeshProUGUI _cardsRequiredText;
	[SerializeField] private TextMeshProUGUI _cardsOwnedText;
	[SerializeField] private RectTransform _cardsLayout;

	[SerializeField] private Material _redFont;
	[SerializeField] private Material _regularFont;

	[SerializeField] private TextMeshProUGUI _upgradeLiquorsCostText;
    [SerializeField] private TextMeshProUGUI _doItText;
    [SerializeField] private GameObject _upgradeCostsContainer;
	[SerializeField] private GameObject _maxLevelReachedGameObject;

	[SerializeField] private Button _upgradeButton;

	private Character _character;
	private CharacterData _newlyUpgradedCharacter;

	/// <summary>
	/// Fetched in Show; when missing, IsReadyToDuplicate counts the dialog as ready.
	/// </summary>
	private Animator _animator;

	public Character character { get { return _character; } }

	public void Show(Character character) {
		_character = character;
		_animator = GetComponent<Animator>();
		UserData.current.onCashChanged += HandleCashChanged;
		_character.onUpgraded += HandleCharacterUpgraded;

		Setup();
		Refresh();
	}

	public void OnDestroy() {
		UserData.current.onCashChanged -= HandleCashChanged;

		if(_character != null) {
			_character.onUpgraded -= HandleCharacterUpgraded;
		}

		_character = null;
	}

	public void HandleCashChanged(UserData user, double value) {
		Refresh();
	}

	/// <summary>
	/// Upgrade events for any other object are ignored; the comparison is by reference.
	/// </summary>
	public void HandleCharacterUpgraded(IUpgradeable character) {
		if(character == _character) {
			Refresh();
		}
	}

	void Setup() {
		// TapPower and All use shared configuration icons; One uses the influenced business's icon
		// only when it is set; other values leave the image as it is.
		switch(character.characterData.businessInfluence)
		{
			case BusinessInfluence.TapPower:
				_affectsBusinessImage.sprite = DataManager.instance.coreConfigurationData.fuckOffIcon.asset;
				break;
			case BusinessInfluence.One:
				if(_character.characterData.upgradeBusinessData != null)
				{
					_affectsBusinessImage.sprite = _character.characterData.upgradeBusinessData.iconSprite;
				}
				break;
			case BusinessInfluence.All:
				_affectsBusinessImage.sprite = DataManager.instance.coreConfigurationData.allBusinessesIconLarge.asset;
				break;
		}
			
		_background.sprite = DataManager.instance.coreConfigurationData.GetPanelBackingForRarity(_character.characterData.characterRarity);
		_nameText.text = _character.characterData.displayName.ToUpper();
		_rarityText.text = _character.characterData.characterRarity.ToString().ToUpper();
		_characterImage.sprite = _character.characterData.largeSprite;
        
		_doItText.text = DataManager.instance.uiLocalizationSettings.doIt.GetLocalized();
	}

	public void Refresh() {
		_levelText.text = string.Format("{0}", _character.level);

		// A null UpgradeCosts means no further upgrade and selects the max-level branch below.
		UpgradeCosts upgradeCosts = _character.GetUpgradeCosts();

		if(upgradeCosts != null) {
			int cardsOwned = UserData.current.cards.GetCardAmount(_character.characterData.upgradeCardData.cardType);
			// E.g. 3 owned of 10 required gives 0.3; more cards than required gives a value the
			// Slider clamps to its maximum.
			_progressBar.value = (float)cardsOwned / (float)upgradeCosts.cards;
			_progressText.text = string.Format("{0}/{1}", cardsOwned, upgradeCosts.cards);
			_upgradeLiquorsCostText.text = FormattingUtilities.GetFormattedNumber(upgradeCosts.liquor, true, true, 2, true);
			_maxLevelReachedGameObject.SetActive(false);

			_cardsOwnedText.text = string.Format("{0}", cardsOwned);
			_cardsRequiredText.text = string.Format("/{0}", upgradeCosts.cards);

			_upgradeLiquorsCostText.text = FormattingUtilities.GetFormattedNumber(upgradeCosts.liquor, true, true, 2, true);
			_maxLevelReachedGameObject.SetActive(false);

			// The red font marks a shortfall in cards or liquor.
			if(cardsOwned >= upgradeCosts.cards) {
				_cardsOwnedText.fontMaterial = _regularFont;
			} else {
				_cardsOwnedText.fontMaterial = _redFont;
			}

			if(UserData.current.liquors >= upgradeCosts.liquor) {
				_upgradeLiquorsCostText.fontMaterial = _regularFont;
			} else {
				_upgradeLiquorsCostText.fontMaterial = _redFont;
			}

			// A shortfall in cards or liquor disables the button only before the upsell season;
			// e.g. with an activation season of 3, season 2 disables it and season 3 keeps it
			// enabled so the press opens the upsell dialog. Cash is not checked.
			if(cardsOwned < upgradeCosts.cards || UserData.current.liquors < upgradeCosts.liquor) {
				if(UserData.current.seasonIndex < DataManager.instance.coreConfigurationData.upsellDialogSeasonActivate) {
					_upgradeButton.interactable = false;
				} else {
					_upgradeButton.interactable = true;
				}
			} else {
				_upgradeButton.interactable = true;
			}

			// The owned and required texts change width, so the layout is rebuilt now rather than
			// on the next layout pass.
			LayoutRebuilder.ForceRebuildLayoutImmediate(_cardsLayout);
			_upgradeCostsContainer.SetActive(true);
			_maxLevelReachedGameObject.SetActive(false);
		} else {
			_progressBar.value = 1;
			_progressText.text = DataManager.instance.uiLocalizationSettings.complete;
			_upgradeCostsContainer.SetActive(false);
			_maxLevelReachedGameObject.SetActive(true);
			_upgradeButton.interactable = false;
		}

		// Old perk rows, inactive ones included, are detached and destroyed, since Destroy only
		// completes at frame end and the new rows go into the same container.
		UpgradePerkItem[] upgradeItems = _upgradePerkItemContainer.GetComponentsInChildren<UpgradePerkItem>(true);

		foreach(UpgradePerkItem item in upgradeItems)
		{
			if(item != null)
			{
				item.transform.SetParent(null);
				Destroy(item.gameObject);
			}
		}

		TryCreatePerkItem(UpgradePerkType.Payout);
		TryCreatePerkItem(UpgradePerkType.TimerReduction);
		TryCreatePerkItem(UpgradePerkType.Discount);
		TryCreatePerkItem(UpgradePerkType.TapPower);
	}

	void TryCreatePerkItem(UpgradePerkType perkType)
	{
		// A row appears if the perk starts at the next level or at any earlier one; e.g. at level
		// 3, a perk first granted at level 4 still gets a row.
		bool hasPerkStartingAtCurrentLevel = character.characterData.HasUpgradePerkAtLevel(perkType, character.level + 1);
		bool hasPerkBeforeThisLevel = character.characterData.HasUpgradePerkAtPreviousLevels(perkType);

		if(hasPerkStartingAtCurrentLevel || hasPerkBeforeThisLevel)
		{
			GameObject go = Instantiate(_upgradePerkItemPrefab);
			UpgradePerkItem perkItem = go.GetComponent<UpgradePerkItem>();

			if(perkItem != null)
			{
				perkItem.Setup(character, perkType);
				perkItem.transform.SetParent(_upgradePerkItemContainer, false);
			}
		}
	}

	/// <summary>
	/// Cards and liquor are rechecked at press time; with a shortfall before the upsell season
	/// nothing happens.
	/// </summary>
	public void HandleUpgradeButtonPressed()
	{
		UpgradeCosts costs = _character.GetUpgradeCosts();

		if(costs != null)
		{
			int cardsOwned = UserData.current.cards.GetCardAmount(_character.characterData.upgradeCardData.cardType);

			if(cardsOwned >= costs.cards && UserData.current.liquors >= costs.liquor)
			{
				AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset, 1f);
				_character.Upgrade();
				ScreenManager.instance.StartCharacterReveal(_character.characterData, null, false);
				Close();
			}
			else if(UserData.current.seasonIndex >= DataManager.instance.coreConfigurationData.upsellDialogSeasonActivate)
			{
				AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);
				// This dialog closes only inside the callback, once the upsell dialog has loaded
				// and been set up.
				ScreenManager.instance.ShowDialogAsync<BuyCharacterUpgradeDialog>("BuyCharacterUpgradeDialog", true, false, (BuyCharacterUpgradeDialog dialog) =>
				{
					dialog.Setup(_character);
					Close();
				});
			}
		}

	}

	protected override void HandleBackButtonPressed()
	{
		// Back is ignored while a DimScreen exists under the effects container or the opening
		// animation is unfinished, so closing runs only once.
		DimScreen dimScreen = ScreenManager.instance.effectsContainer.GetComponentInChildren<DimScreen>();

		// Dialog is already closing!
		if(dimScreen != null || !IsReadyToDuplicate()) {
			return;
		}

		HandleCloseButtonPress();
	}
	
	#region IDuplicatable
	public bool IsReadyToDuplicate()
	{
		// normalizedTime reaching 1 means the current state on layer 0 has played through at least
		// once.
		return _animator != null ? _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f : true;
	}

	public GameObject CreateVisualDuplicate()
	{
		// The copy is created unparented; the caller takes ownership of it.
		GameObject breakpointDupe = Instantiate(upgradeButton.gameObject);

		return breakpointDupe;
	}
	#endregion
}
