/*
 * Holds every piece of user-facing interface text as one editable asset. Each text entry is a
 * LocalizableString set in the Inspector and exposed through a read-only property. Callers resolve
 * it with GetLocalized when they need it. Code reaches the asset through the static main accessor,
 * which fetches it once from the DataManager singleton and caches it. A few helpers resolve text
 * straight to a plain string. GetRandomTip and the two liquor dialog methods draw from
 * RandomLocalizedStringArray pools that avoid repeating the previous pick. GetCurrencyString and
 * GetRarityString map an enum value to its matching entry, falling back to a default entry for
 * unknown values.
 */
using System;
using UnityEngine;
using SoltaVex;
using SoltaVex.Services.Localization;

/// <summary>
/// Adds an Assets &gt; Create menu entry at the given path, so a designer can create the asset in
/// the editor. The code reaches whichever instance the DataManager exposes, so creating a second
/// asset does not change what main returns unless DataManager is pointed at it.
/// </summary>
[CreateAssetMenu(fileName = "UILocalizationSettings", menuName = "ScriptableObjects/Tattua/UILocalizationSettings", order = 1)]
public class UILocalizationSettings : ScriptableObject
{

	/// <summary>
	/// Holds one LocalizableString as an array element. It is private to this class and appears
	/// only as the element type of RandomLocalizedStringArray._strings, so outside code sees the
	/// resolved strings, never the wrappers.
	/// </summary>
	[Serializable]
	class LocalizableStringWrapper
	{

		[SerializeField] LocalizableString _value;
		/// <summary>
		/// Read-only, so the string can only be assigned through the Inspector or serialized asset
		/// data.
		/// </summary>
		public LocalizableString value { get { return _value; } }
	}

	/// <summary>
	/// A pool of alternative texts for one slot, such as loading tips. Each call returns a random
	/// entry that differs from the one this same instance returned last time, whenever the pool
	/// holds two or more entries.
	/// </summary>
	[Serializable]
	public class RandomLocalizedStringArray
	{

		/// <summary>
		/// Filled in the Inspector. The order does not matter for selection, but GetRandomString
		/// refers to entries by index, so the stored _lastIndex refers to a position in this array.
		/// </summary>
		[SerializeField] LocalizableStringWrapper[] _strings;
		/// <summary>
		/// Remembers the index returned by the previous call. The -1 start value matches no valid
		/// index, so the first call can pick any entry. NonSerialized keeps it out of the asset, so
		/// it is never saved and starts at -1 whenever the object is deserialized.
		/// </summary>
		[NonSerialized] int _lastIndex = -1;

		/// <summary>
		/// Resolves the chosen entry through GetLocalized at call time, so the returned text is
		/// already a plain string. Each RandomLocalizedStringArray instance keeps its own
		/// _lastIndex, so the tip pool and the two liquor dialog pools avoid repeats independently.
		/// </summary>
		public string GetRandomString()
		{
			// An empty pool returns an empty string instead of indexing, so callers always get a
			// string back.
			if (_strings.Length == 0)
				return String.Empty;

			// With a single entry, this returns it at once without touching _lastIndex. Once
			// _lastIndex was 0, the reroll loop below would never end, because Range(0, 1) can
			// only yield 0.
			if (_strings.Length == 1)
				return _strings[0].value.GetLocalized();

			// The value is overwritten on the first pass of the do-while, so this start value is
			// never used as an index.
			int i = -1;

			// Rerolls until the index differs from the last one. Example with three entries and
			// _lastIndex 1: Range yields 0, 1 or 2. A 1 is drawn again, while 0 or 2 ends the
			// loop. With n entries, each draw repeats with chance 1/n, so the loop usually ends in
			// one or two passes.
			do
			{
				// The integer overload of UnityEngine.Random.Range excludes its upper bound, so i
				// stays in 0 to Length-1. It uses Unity's shared random state, which other code
				// seeding or drawing from Random affects.
				i = UnityEngine.Random.Range(0, _strings.Length);
			} while (i == _lastIndex);

			// Stored before returning, so the next call on this same instance excludes this index.
			_lastIndex = i;
			return _strings[i].value.GetLocalized();
		}
	}

	#region Instance Members

	/// <summary>
	/// Cache for the main accessor. Being static, it is shared by all code, and it holds a
	/// reference to the asset DataManager supplied on first use.
	/// </summary>
	static UILocalizationSettings _main;

	/// <summary>
	/// Lazy accessor. The first read pulls the asset from the DataManager singleton, and later
	/// reads return the cached reference without going through DataManager again.
	/// </summary>
	public static UILocalizationSettings main
	{
		get
		{
			// This is UnityEngine.Object equality, so a destroyed or unloaded asset also counts as
			// null and triggers a fresh fetch.
			if (_main == null)
			{
				// Takes whatever reference DataManager holds. If that is also null, nothing usable
				// is cached, and every later read of main asks DataManager again until it returns
				// an asset.
				_main = Singleton<DataManager>.instance.uiLocalizationSettings;
			}
			// Returns the cached reference, or null when DataManager had none to give.
			return _main;
		}
	}

	// Errors
	[SerializeField, Header("Errors")] LocalizableString _error;
	/// <summary>
	/// From here on, each serialized field has a matching get-only property. Code can read the
	/// LocalizableString, but only the asset can set it. Unity stores values by field name, so
	/// renaming a field, not its property, drops the text already entered in the existing asset.
	/// Header attributes only group fields in the Inspector and do not affect code access.
	/// </summary>
	public LocalizableString error { get { return _error; } }
	[SerializeField] LocalizableString _cannotLoadPlayer;
	public LocalizableString cannotLoadPlayer { get { return _cannotLoadPlayer; } }
	[SerializeField] LocalizableString _reloadGame;
	public LocalizableString reloadGame { get { return _reloadGame; } }
	[SerializeField] LocalizableString _changedLocalization;
	public LocalizableString changedLocalization { get { return _changedLocalization; } }
	[SerializeField] LocalizableString _cannotContactStore;
	public LocalizableString cannotContactStore { get { return _cannotContactStore; } }

	// Common UI
	[SerializeField, Header("Common UI")] LocalizableString _okButton;
	/// <summary>
	/// Generic labels shared across dialogs. The property hands back the LocalizableString itself,
	/// so callers choose when to call GetLocalized, unlike the Get... helper methods at the end,
	/// which resolve immediately.
	/// </summary>
	public LocalizableString okButton { get { return _okButton; } }
	[SerializeField] LocalizableString _cancelButton;
	public LocalizableString cancelButton { get { return _cancelButton; } }
	[SerializeField] LocalizableString _yes;
	public LocalizableString yes { get { return _yes; } }
	[SerializeField] LocalizableString _no;
	public LocalizableString no { get { return _no; } }
	[SerializeField] LocalizableString _doIt;
	public LocalizableString doIt { get { return _doIt; } }
	[SerializeField] LocalizableString _buyNow;
	public LocalizableString buyNow { get { return _buyNow; } }
	[SerializeField] LocalizableString _fuckOff;
	public LocalizableString fuckOff { get { return _fuckOff; } }
	[SerializeField] LocalizableString _complete;
	public LocalizableString complete { get { return _complete; } }
	[SerializeField] LocalizableString _unlock;
	public LocalizableString unlock { get { return _unlock; } }
	[SerializeField] LocalizableString _upgrade;
	public LocalizableString upgrade { get { return _upgrade; } }
	[SerializeField] LocalizableString _season;
	public LocalizableString season { get { return _season; } }
	[SerializeField]  LocalizableString _buyCards;
	public LocalizableString buyCards { get { return _buyCards; } }
	[SerializeField]  LocalizableString _buyTrunks;
	public LocalizableString buyTrunks { get { return _buyTrunks; } }
	[SerializeField]  LocalizableString _decent;
	public LocalizableString decent { get { return _decent; } }
	[SerializeField]  LocalizableString _availableSoon;
	public LocalizableString availableSoon { get { return _availableSoon; } }

	// Link Device Dialog
	[SerializeField, Header("Link Device Dialog")] LocalizableString _linkDeviceDialogTitle;
	/// <summary>
	/// Texts for the device-linking flow. The Android, iOS and other entries come in parallel sets,
	/// and which one is shown is decided by the caller, not by this asset.
	/// </summary>
	public LocalizableString linkDeviceDialogTitle { get { return _linkDeviceDialogTitle; } }
	[SerializeField] LocalizableString _linkDeviceDialogContent;
	public LocalizableString linkDeviceDialogContent { get { return _linkDeviceDialogContent; } }
	[SerializeField] LocalizableString _linkDeviceDialogOldDeviceButton;
	public LocalizableString linkDeviceDialogOldDeviceButton { get { return _linkDeviceDialogOldDeviceButton; } }
	[SerializeField] LocalizableString _linkDeviceDialogNewDeviceButton;
	public LocalizableString linkDeviceDialogNewDeviceButton { get { return _linkDeviceDialogNewDeviceButton; } }
	[SerializeField] LocalizableString _linkDeviceDialogChooseDeviceType;
	public LocalizableString linkDeviceDialogChooseDeviceType { get { return _linkDeviceDialogChooseDeviceType; } }
	[SerializeField] LocalizableString _linkDeviceDialogAndroidDeviceType;
	public LocalizableString linkDeviceDialogAndroidDeviceType { get { return _linkDeviceDialogAndroidDeviceType; } }
	[SerializeField] LocalizableString _linkDeviceDialogIOSDeviceType;
	public LocalizableString linkDeviceDialogIOSDeviceType { get { return _linkDeviceDialogIOSDeviceType; } }
	[SerializeField] LocalizableString _linkDeviceDialogOtherDeviceType;
	public LocalizableString linkDeviceDialogOtherDeviceType { get { return _linkDeviceDialogOtherDeviceType; } }
	[SerializeField] LocalizableString _linkNewDeviceDialogContent;
	public LocalizableString linkNewDeviceDialogContent { get { return _linkNewDeviceDialogContent; } }
	[SerializeField] LocalizableString _linkNewDeviceDialogInputPrompt;
	public LocalizableString linkNewDeviceDialogInputPrompt { get { return _linkNewDeviceDialogInputPrompt; } }
	[SerializeField] LocalizableString _linkNewDeviceDialogLinkButton;
	public LocalizableString linkNewDeviceDialogLinkButton { get { return _linkNewDeviceDialogLinkButton; } }
	[SerializeField] LocalizableString _linkSamePlatformAndroidContent;
	public LocalizableString linkSamePlatformAndroidContent { get { return _linkSamePlatformAndroidContent; } }
	[SerializeField] LocalizableString _linkSamePlatformIOSContent;
	public LocalizableString linkSamePlatformIOSContent { get { return _linkSamePlatformIOSContent; } }
	[SerializeField] LocalizableString _linkAnotherPlatformContent;
	public LocalizableString linkAnotherPlatformContent { get { return _linkAnotherPlatformContent; } }
	[SerializeField] LocalizableString _linkAnotherPlatformCodeExpiresTitle;
	public LocalizableString linkAnotherPlatformCodeExpiresTitle { get { return _linkAnotherPlatformCodeExpiresTitle; } }
	[SerializeField, Tooltip("Will be formatted with {0} minutes and {1} seconds")] LocalizableString _linkAnotherPlatformCodeExpiresTimer;
	/// <summary>
	/// The property returns the raw LocalizableString, so the minute and second values named in the
	/// tooltip must be supplied by the caller after resolving it. Nothing here fills them in.
	/// </summary>
	public LocalizableString linkAnotherPlatformCodeExpiresTimer { get { return _linkAnotherPlatformCodeExpiresTimer; } }
	[SerializeField] LocalizableString _linkAnotherPlatformNotes;
	public LocalizableString linkAnotherPlatformNotes { get { return _linkAnotherPlatformNotes; } }
	[SerializeField] LocalizableString _linkCodeExpiredDialogContent;
	public LocalizableString linkCodeExpiredDialogContent { get { return _linkCodeExpiredDialogContent; } }
	[SerializeField] LocalizableString _chooseDataDialogContent;
	public LocalizableString chooseDataDialogContent { get { return _chooseDataDialogContent; } }
	[SerializeField] LocalizableString _chooseDataDialogOtherDeviceButton;
	public LocalizableString chooseDataDialogOtherDeviceButton { get { return _chooseDataDialogOtherDeviceButton; } }
	[SerializeField] LocalizableString _chooseDataDialogThisDeviceButton;
	public LocalizableString chooseDataDialogThisDeviceButton { get { return _chooseDataDialogThisDeviceButton; } }

	// Currencies
	[SerializeField, Header("Currencies")] LocalizableString _cashName;
	/// <summary>
	/// These names are separate entries from currencyCash and currencyHashCoins in the Currency
	/// group further down. GetCurrencyString reads only that later group, so editing these has no
	/// effect on its output.
	/// </summary>
	public LocalizableString cashName { get { return _cashName; } }
	[SerializeField] LocalizableString _hashcoinsName;
	public LocalizableString hashcoinsName { get { return _hashcoinsName; } }
	[SerializeField] LocalizableString _hashcoinsNameSingular;
	/// <summary>
	/// A singular form kept beside the plural hashcoinsName. Picking between them by amount is left
	/// to the caller.
	/// </summary>
	public LocalizableString hashcoinsNameSingular { get { return _hashcoinsNameSingular; } }

	// Map Screen
	[SerializeField, Header("Map Screen")] LocalizableString _goalDisplaySeasonTitle;
	/// <summary>
	/// Only two entries exist for the map screen. The liquor dialog pools further down are also
	/// used for map screen dialogs.
	/// </summary>
	public LocalizableString goalDisplaySeasonTitle { get { return _goalDisplaySeasonTitle; } }
	[SerializeField] LocalizableString _hudButtonUnlockMessage;
	public LocalizableString hudButtonUnlockMessage { get { return _hudButtonUnlockMessage; } }

	// Upgrade Character Card Dialog
	[SerializeField, Header("Upgrade Character Card Dialog")] LocalizableString _upgradeCharacterCardRarity;
	/// <summary>
	/// Labels for the character card upgrade dialog, each returned as an unresolved
	/// LocalizableString.
	/// </summary>
	public LocalizableString upgradeCharacterCardRarity { get { return _upgradeCharacterCardRarity; } }
	[SerializeField] LocalizableString _upgradeCharacterCardLevel;
	public LocalizableString upgradeCharacterCardLevel { get { return _upgradeCharacterCardLevel; } }
	[SerializeField] LocalizableString _upgradeCharacterCardAllBusinesses;
	public LocalizableString upgradeCharacterCardAllBusinesses { get { return _upgradeCharacterCardAllBusinesses; } }
	[SerializeField] LocalizableString _upgradeCharacterCardFuckOffPower;
	public LocalizableString upgradeCharacterCardFuckOffPower { get { return _upgradeCharacterCardFuckOffPower; } }

	// Upgrade Business Dialog
	[SerializeField, Header("Upgrade Business Dialog")] LocalizableString _upgradeBusinessStats;
	/// <summary>
	/// Business upgrade labels. The per-second payout entry is a separate string from the plain
	/// payout entry, not a derived form of it.
	/// </summary>
	public LocalizableString upgradeBusinessStats { get { return _upgradeBusinessStats; } }
	[SerializeField] LocalizableString _upgradeBusinessPayout;
	public LocalizableString upgradeBusinessPayout { get { return _upgradeBusinessPayout; } }
	[SerializeField] LocalizableString _upgradeBusinessPayoutPerSec;
	public LocalizableString upgradeBusinessPayoutPerSec { get { return _upgradeBusinessPayoutPerSec; } }

	// Welcome Back Dialog
	[SerializeField, Header("Welcome Back Dialog")] LocalizableString _welcomeBackTitle;
	/// <summary>
	/// Welcome-back texts. Any time or amount shown with them is combined by the calling dialog
	/// code.
	/// </summary>
	public LocalizableString welcomeBackTitle { get { return _welcomeBackTitle; } }
	[SerializeField] LocalizableString _welcomeBackYouWereGone;
	public LocalizableString welcomeBackYouWereGone { get { return _welcomeBackYouWereGone; } }
	[SerializeField] LocalizableString _welcomeBackYouEarned;
	public LocalizableString welcomeBackYouEarned { get { return _welcomeBackYouEarned; } }
	[SerializeField] LocalizableString _welcomeBackWhileYouWereAway;
	public LocalizableString welcomeBackWhileYouWereAway { get { return _welcomeBackWhileYouWereAway; } }

	// Trunk Card Dialog
	[SerializeField, Header("Trunk Card Dialog")] LocalizableString _trunkCardCashReceived;
	/// <summary>
	/// Although the header says Trunk, the crate item count entry sits here too. Both terms name
	/// fields in this asset, for example the Trunk Confirm Dialog group, which uses crate-named
	/// fields.
	/// </summary>
	public LocalizableString trunkCardCashReceived { get { return _trunkCardCashReceived; } }
	[SerializeField] LocalizableString _trunkCardCrateItemCount;
	public LocalizableString trunkCardCrateItemCount { get { return _trunkCardCrateItemCount; } }
	[SerializeField] LocalizableString _trunkCardGuaranteedItem;
	public LocalizableString trunkCardGuaranteedItem { get { return _trunkCardGuaranteedItem; } }

	// New Goal Dialog
	[SerializeField, Header("New Goal Dialog")] LocalizableString _newGoalDialogTitle;
	/// <summary>
	/// Two amount formats are kept, one for an unmet goal and one general. The caller decides which
	/// applies, since this asset holds no goal state.
	/// </summary>
	public LocalizableString newGoalDialogTitle { get { return _newGoalDialogTitle; } }
	[SerializeField] LocalizableString _newGoalDialogAmountNotMetFormatting;
	public LocalizableString newGoalDialogAmountNotMetFormatting { get { return _newGoalDialogAmountNotMetFormatting; } }
	[SerializeField] LocalizableString _newGoalDialogAmountFormatting;
	public LocalizableString newGoalDialogAmountFormatting { get { return _newGoalDialogAmountFormatting; } }

	// Goal Claimed Dialog
	[SerializeField, Header("Goal Claimed Dialog")] LocalizableString _goalClaimedTitle;
	/// <summary>
	/// Single and multiple variants come in pairs for cards and currency. The caller selects one by
	/// count, because no helper here does it.
	/// </summary>
	public LocalizableString goalClaimedTitle { get { return _goalClaimedTitle; } }
	[SerializeField] LocalizableString _goalClaimedNewCharacter;
	public LocalizableString goalClaimedNewCharacter { get { return _goalClaimedNewCharacter; } }
	[SerializeField] LocalizableString _goalClaimedCrate;
	public LocalizableString goalClaimedCrate { get { return _goalClaimedCrate; } }
	[SerializeField] LocalizableString _goalClaimedCardsSingle;
	public LocalizableString goalClaimedCardsSingle { get { return _goalClaimedCardsSingle; } }
	[SerializeField] LocalizableString _goalClaimedCardsMultiple;
	public LocalizableString goalClaimedCardsMultiple { get { return _goalClaimedCardsMultiple; } }
	[SerializeField] LocalizableString _goalClaimedCurrencySingle;
	public LocalizableString goalClaimedCurrencySingle { get { return _goalClaimedCurrencySingle; } }
	[SerializeField] LocalizableString _goalClaimedCurrencyMultiple;
	public LocalizableString goalClaimedCurrencyMultiple { get { return _goalClaimedCurrencyMultiple; } }

	// Boss Fight Dialog
	[SerializeField, Header("Boss Fight Dialog")] LocalizableString _bossFightDialogFight;
	/// <summary>
	/// Fight, time-up and win texts for the boss fight dialog, read directly by callers.
	/// </summary>
	public LocalizableString bossFightDialogFight { get { return _bossFightDialogFight; } }
	[SerializeField] LocalizableString _bossFightDialogTimeUp;
	public LocalizableString bossFightDialogTimeUp { get { return _bossFightDialogTimeUp; } }
	[SerializeField] LocalizableString _bossFightDialogWin;
	public LocalizableString bossFightDialogWin { get { return _bossFightDialogWin; } }

	// End Season Dialog
	[SerializeField, Header("End Season Dialog")] LocalizableString _endSeasonDialogTitle;
	/// <summary>
	/// The end-season dialog has its own yes and no entries, separate from the common yes and no
	/// labels above.
	/// </summary>
	public LocalizableString endSeasonDialogTitle { get { return _endSeasonDialogTitle; } }
	[SerializeField] LocalizableString _endSeasonDialogNoButton;
	public LocalizableString endSeasonDialogNoButton { get { return _endSeasonDialogNoButton; } }
	[SerializeField] LocalizableString _endSeasonDialogYesButton;
	public LocalizableString endSeasonDialogYesButton { get { return _endSeasonDialogYesButton; } }
	[SerializeField] LocalizableString _endSeasonDialogTip;
	public LocalizableString endSeasonDialogTip { get { return _endSeasonDialogTip; } }

	// Settings Dialog
	[SerializeField, Header("Settings Dialog")] LocalizableString _settingsDialogTitle;
	/// <summary>
	/// On and off labels are separate entries, so a toggle shows whichever one its caller resolves.
	/// </summary>
	public LocalizableString settingsDialogTitle { get { return _settingsDialogTitle; } }
	[SerializeField] LocalizableString _settingsDialogOnLabel;
	public LocalizableString settingsDialogOnLabel { get { return _settingsDialogOnLabel; } }
	[SerializeField] LocalizableString _settingsDialogOffLabel;
	public LocalizableString settingsDialogOffLabel { get { return _settingsDialogOffLabel; } }
	[SerializeField] LocalizableString _settingsDialogHelpButton;
	public LocalizableString settingsDialogHelpButton { get { return _settingsDialogHelpButton; } }
	[SerializeField] LocalizableString _settingsDialogRateUsButton;
	public LocalizableString settingsDialogRateUsButton { get { return _settingsDialogRateUsButton; } }
	[SerializeField] LocalizableString _settingsDialogMoreGamesButton;
	public LocalizableString settingsDialogMoreGamesButton { get { return _settingsDialogMoreGamesButton; } }
	[SerializeField] LocalizableString _settingsDialogRewardsButton;
	public LocalizableString settingsDialogRewardsButton { get { return _settingsDialogRewardsButton; } }
	[SerializeField] LocalizableString _settingsDialogCreditsButton;
	public LocalizableString settingsDialogCreditsButton { get { return _settingsDialogCreditsButton; } }
	[SerializeField] LocalizableString _settingsDialogPrivacyPolicyButton;
	public LocalizableString settingsDialogPrivacyPolicyButton { get { return _settingsDialogPrivacyPolicyButton; } }
	[SerializeField] LocalizableString _settingsDialogTermsOfServiceButton;
	public LocalizableString settingsDialogTermsOfServiceButton { get { return _settingsDialogTermsOfServiceButton; } }
	[SerializeField] LocalizableString _settingsDialogUserIDLabel;
	public LocalizableString settingsDialogUserIDLabel { get { return _settingsDialogUserIDLabel; } }
	[SerializeField] LocalizableString _settingsDialogVersionLabel;
	public LocalizableString settingsDialogVersionLabel { get { return _settingsDialogVersionLabel; } }
	[SerializeField] LocalizableString _settingsDialogAssetVersionLabel;
	public LocalizableString settingsDialogAssetVersionLabel { get { return _settingsDialogAssetVersionLabel; } }

	// Help Dialog
	[SerializeField, Header("Help Dialog")] LocalizableString _helpDialogTitle;
	/// <summary>
	/// The ad tracking button has opt-in and opt-out texts. The caller shows one of them according
	/// to the current tracking state, which this asset does not know.
	/// </summary>
	public LocalizableString helpDialogTitle { get { return _helpDialogTitle; } }
	[SerializeField] LocalizableString _helpDialogSupportButton;
	public LocalizableString helpDialogSupportButton { get { return _helpDialogSupportButton; } }
	[SerializeField] LocalizableString _helpDialogRestorePurchasesButton;
	public LocalizableString helpDialogRestorePurchasesButton { get { return _helpDialogRestorePurchasesButton; } }
	[SerializeField] LocalizableString _helpDialogAdTrackingLabel;
	public LocalizableString helpDialogAdTrackingLabel { get { return _helpDialogAdTrackingLabel; } }
	[SerializeField] LocalizableString _helpDialogAdTrackingButtonOptInText;
	public LocalizableString helpDialogAdTrackingButtonOptInText { get { return _helpDialogAdTrackingButtonOptInText; } }
	[SerializeField] LocalizableString _helpDialogAdTrackingButtonOptOutText;
	public LocalizableString helpDialogAdTrackingButtonOptOutText { get { return _helpDialogAdTrackingButtonOptOutText; } }

	// Notifications Dialog
	[SerializeField, Header("Notifications Dialog")] LocalizableString _notificationDialogTitle;
	/// <summary>
	/// The notifications dialog has only a title entry in this asset.
	/// </summary>
	public LocalizableString notificationDialogTitle { get { return _notificationDialogTitle; } }

	// Credit Dialog (Awarding Users)
	[SerializeField, Header("Credit Dialog (Awarding Users)")] LocalizableString _creditDialogTitle;
	/// <summary>
	/// The header marks this group for awarding users. It is distinct from the game credits group
	/// that follows, despite the similar field prefixes.
	/// </summary>
	public LocalizableString creditDialogTitle { get { return _creditDialogTitle; } }
	[SerializeField] LocalizableString _creditDialogOkButton;
	public LocalizableString creditDialogOkButton { get { return _creditDialogOkButton; } }
	[SerializeField] LocalizableString _creditDialogCharacter;
	public LocalizableString creditDialogCharacter { get { return _creditDialogCharacter; } }
	[SerializeField] LocalizableString _creditDialogCardAmount;
	public LocalizableString creditDialogCardAmount { get { return _creditDialogCardAmount; } }
	[SerializeField] LocalizableString _creditDialogGoalText;
	public LocalizableString creditDialogGoalText { get { return _creditDialogGoalText; } }

	// Credits Dialog (Game credits)
	[SerializeField, Header("Credits Dialog (Game credits)")] LocalizableString _creditsDialogTitle;
	/// <summary>
	/// Game credits texts. The font entry is split into a title and a content string.
	/// </summary>
	public LocalizableString creditsDialogTitle { get { return _creditsDialogTitle; } }
	[SerializeField] LocalizableString _creditsDialogDeveloper;
	public LocalizableString creditsDialogDeveloper { get { return _creditsDialogDeveloper; } }
	[SerializeField] LocalizableString _creditsDialogAudio;
	public LocalizableString creditsDialogAudio { get { return _creditsDialogAudio; } }
	[SerializeField] LocalizableString _creditsDialogWriting;
	public LocalizableString creditsDialogWriting { get { return _creditsDialogWriting; } }
	[SerializeField] LocalizableString _creditsDialogFontTitle;
	public LocalizableString creditsDialogFontTitle { get { return _creditsDialogFontTitle; } }
	[SerializeField] LocalizableString _creditsDialogFontContent;
	public LocalizableString creditsDialogFontContent { get { return _creditsDialogFontContent; } }

	// Offerwall
	[SerializeField, Header("Offerwall")] LocalizableString _offerwallThanksDialogTitle;
	/// <summary>
	/// Some properties in this group are spelled differently from their fields. Code must use the
	/// property names as written, while the Inspector and the saved asset go by the field names.
	/// </summary>
	public LocalizableString offerwallThanksDialogTitle { get { return _offerwallThanksDialogTitle; } }
	[SerializeField] LocalizableString _offerwallThanksDialogContent;
	public LocalizableString offerwalThanksDialogContent { get { return _offerwallThanksDialogContent; } }
	[SerializeField] LocalizableString _offerwallThanksDialogOkButton;
	public LocalizableString offerwalThanksDialogOkButton { get { return _offerwallThanksDialogOkButton; } }
	[SerializeField] LocalizableString _offerwallCompleteDialogTitle;
	public LocalizableString offerwallCompleteDialogTitle { get { return _offerwallCompleteDialogTitle; } }
	[SerializeField] LocalizableString _offerwallCompleteDialogContentFormat;
	public LocalizableString offerwallCompleteDialogContentFormat { get { return _offerwallCompleteDialogContentFormat; } }

	// Restore Purchases Dialog
	[SerializeField, Header("Restore Purchases Dialog")] LocalizableString _restorePurchasesErrorDialogTitle;
	/// <summary>
	/// Restore purchases has a separate error title and success title, plus success content. There
	/// is no error content entry in this group.
	/// </summary>
	public LocalizableString restorePurchasesErrorDialogTitle { get { return _restorePurchasesErrorDialogTitle; } }
	[SerializeField] LocalizableString _restorePurchasesSuccessDialogTitle;
	public LocalizableString restorePurchasesSuccessDialogTitle { get { return _restorePurchasesSuccessDialogTitle; } }
	[SerializeField] LocalizableString _restorePurchasesSuccessDialogContent;
	public LocalizableString restorePurchasesSuccessDialogContent { get { return _restorePurchasesSuccessDialogContent; } }

	// Boss Event Dialog
	[SerializeField, Header("Boss Event Dialog")] LocalizableString _bossEventDialogTitle;
	/// <summary>
	/// Boss event texts. The lose tip here is a separate entry from bossFinaleLoseDialogTip in the
	/// Season Finale Boss group.
	/// </summary>
	public LocalizableString bossEventDialogTitle { get { return _bossEventDialogTitle; } }
	[SerializeField] LocalizableString _bossEventDialogStealingText;
	public LocalizableString bossEventDialogStealingText { get { return _bossEventDialogStealingText; } }
	[SerializeField] LocalizableString _bossEventDialogTip;
	public LocalizableString bossEventDialogTip { get { return _bossEventDialogTip; } }
	[SerializeField] LocalizableString _bossLoseDialogTip;
	public LocalizableString bossLoseDialogTip { get { return _bossLoseDialogTip; } }

	// Time Skip Dialogs
	[SerializeField, Header("Time Skip Dialogs")] LocalizableString _timeSkipConfirmDialogText;
	/// <summary>
	/// Hours and days variants come in pairs for both the later-message and the completion message.
	/// The caller picks the unit.
	/// </summary>
	public LocalizableString timeSkipConfirmDialogText { get { return _timeSkipConfirmDialogText; } }
	[SerializeField] LocalizableString _timeSkipConfirmButtonText;
	public LocalizableString timeSkipConfirmButtonText { get { return _timeSkipConfirmButtonText; } }
	[SerializeField] LocalizableString _timeSkipHoursLaterDialogText;
	public LocalizableString timeSkipHoursLaterDialogText { get { return _timeSkipHoursLaterDialogText; } }
	[SerializeField] LocalizableString _timeSkipDaysLaterDialogText;
	public LocalizableString timeSkipDaysLaterDialogText { get { return _timeSkipDaysLaterDialogText; } }
	[SerializeField] LocalizableString _timeSkipCompleteHoursDialogText;
	public LocalizableString timeSkipCompleteHoursDialogText { get { return _timeSkipCompleteHoursDialogText; } }
	[SerializeField] LocalizableString _timeSkipCompleteDaysDialogText;
	public LocalizableString timeSkipCompleteDaysDialogText { get { return _timeSkipCompleteDaysDialogText; } }
	[SerializeField] LocalizableString _timeSkipCompleteButtonText;
	public LocalizableString timeSkipCompleteButtonText { get { return _timeSkipCompleteButtonText; } }

	// Rate Game Dialogs
	[SerializeField, Header("Rate Game Dialogs")] LocalizableString _rateGameDialogTitle;
	/// <summary>
	/// Entries for the rate prompt and for the follow-up later dialog, with separate never and
	/// later buttons.
	/// </summary>
	public LocalizableString rateGameDialogTitle { get { return _rateGameDialogTitle; } }
	[SerializeField] LocalizableString _rateGameTapToRate;
	public LocalizableString rateGameTapToRate { get { return _rateGameTapToRate; } }
	[SerializeField] LocalizableString _rateGameButton;
	public LocalizableString rateGameButton { get { return _rateGameButton; } }
	[SerializeField] LocalizableString _rateLaterDialogTitle;
	public LocalizableString rateLaterDialogTitle { get { return _rateLaterDialogTitle; } }
	[SerializeField] LocalizableString _rateLaterButtonNever;
	public LocalizableString rateLaterButtonNever { get { return _rateLaterButtonNever; } }
	[SerializeField] LocalizableString _rateLaterButtonLater;
	public LocalizableString rateLaterButtonLater { get { return _rateLaterButtonLater; } }
	[SerializeField] LocalizableString _rateLaterContent;
	public LocalizableString rateLaterContent { get { return _rateLaterContent; } }

	// Rarity
	[SerializeField, Header("Rarity")] LocalizableString _rarityCommon;
	/// <summary>
	/// The four rarity names read by GetRarityString. The common entry also serves as its fallback
	/// for unlisted values.
	/// </summary>
	public LocalizableString rarityCommon { get { return _rarityCommon; } }
	[SerializeField] LocalizableString _rarityRare;
	public LocalizableString rarityRare { get { return _rarityRare; } }
	[SerializeField] LocalizableString _rarityEpic;
	public LocalizableString rarityEpic { get { return _rarityEpic; } }
	[SerializeField] LocalizableString _rarityLegendary;
	public LocalizableString rarityLegendary { get { return _rarityLegendary; } }

	// Currency
	[SerializeField, Header("Currency")] LocalizableString _currencyCash;
	/// <summary>
	/// The three names read by GetCurrencyString. The cash entry doubles as the fallback there.
	/// </summary>
	public LocalizableString currencyCash { get { return _currencyCash; } }
	[SerializeField] LocalizableString _currencyHashCoins;
	public LocalizableString currencyHashCoins { get { return _currencyHashCoins; } }
	[SerializeField] LocalizableString _currencyLiquors;
	public LocalizableString currencyLiquors { get { return _currencyLiquors; } }

	// Video Ads
	[SerializeField, Header("Video Ads")] LocalizableString _videoAdsNoAdsAvailableTitle;
	/// <summary>
	/// Video ad outcomes each have a title and content pair: none available, error, user skipped.
	/// The success and confirm dialogs have their own button labels.
	/// </summary>
	public LocalizableString videoAdsNoAdsAvailableTitle { get { return _videoAdsNoAdsAvailableTitle; } }
	[SerializeField] LocalizableString _videoAdsNoAdsAvailableContent;
	public LocalizableString videoAdsNoAdsAvailableContent { get { return _videoAdsNoAdsAvailableContent; } }
	[SerializeField] LocalizableString _videoAdsErrorTitle;
	public LocalizableString videoAdsErrorTitle { get { return _videoAdsErrorTitle; } }
	[SerializeField] LocalizableString _videoAdsErrorContent;
	public LocalizableString videoAdsErrorContent { get { return _videoAdsErrorContent; } }
	[SerializeField] LocalizableString _videoAdsUserSkippedTitle;
	public LocalizableString videoAdsUserSkippedTitle { get { return _videoAdsUserSkippedTitle; } }
	[SerializeField] LocalizableString _videoAdsUserSkippedContent;
	public LocalizableString videoAdsUserSkippedContent { get { return _videoAdsUserSkippedContent; } }
	[SerializeField] LocalizableString _videoAdsSuccessDialogTitle;
	public LocalizableString videoAdsSuccessDialogTitle { get { return _videoAdsSuccessDialogTitle; } }
	[SerializeField] LocalizableString _videoAdSuccessDialogMaximumBonus;
	public LocalizableString videoAdSuccessDialogMaximumBonus { get { return _videoAdSuccessDialogMaximumBonus; } }
	[SerializeField] LocalizableString _videoAdsSuccessDialogOKButton;
	public LocalizableString videoAdsSuccessDialogOKButton { get { return _videoAdsSuccessDialogOKButton; } }
	[SerializeField] LocalizableString _videoAdConfirmDialogTitle;
	public LocalizableString videoAdConfirmDialogTitle { get { return _videoAdConfirmDialogTitle; } }
	[SerializeField] LocalizableString _videoAdConfirmDialogContentHeading;
	public LocalizableString videoAdConfirmDialogContentHeading { get { return _videoAdConfirmDialogContentHeading; } }
	[SerializeField] LocalizableString _videoAdConfirmDialogFor;
	public LocalizableString videoAdConfirmDialogFor { get { return _videoAdConfirmDialogFor; } }
	[SerializeField] LocalizableString _videoAdConfirmDialogProfitsDoubled;
	public LocalizableString videoAdConfirmDialogProfitsDoubled { get { return _videoAdConfirmDialogProfitsDoubled; } }
	[SerializeField] LocalizableString _videoAdConfirmDialogWatchAnother;
	public LocalizableString videoAdConfirmDialogWatchAnother { get { return _videoAdConfirmDialogWatchAnother; } }
	[SerializeField] LocalizableString _videoAdConfirmDialogOKButton;
	public LocalizableString videoAdConfirmDialogOKButton { get { return _videoAdConfirmDialogOKButton; } }
	[SerializeField] LocalizableString _videoAdConfirmDialogAddHours;
	public LocalizableString videoAdConfirmDialogAddHours { get { return _videoAdConfirmDialogAddHours; } }

	// Season Finale Boss
	[SerializeField, Header("Season Finale Boss")] LocalizableString _bossFinaleWinDialogTitle;
	/// <summary>
	/// Win and lose texts for the season finale boss fight, with a lose tip.
	/// </summary>
	public LocalizableString bossFinaleWinDialogTitle { get { return _bossFinaleWinDialogTitle; } }
	[SerializeField] LocalizableString _bossFinaleWinDialogContent;
	public LocalizableString bossFinaleWinDialogContent { get { return _bossFinaleWinDialogContent; } }
	[SerializeField] LocalizableString _bossFinaleLoseDialogTitle;
	public LocalizableString bossFinaleLoseDialogTitle { get { return _bossFinaleLoseDialogTitle; } }
	[SerializeField] LocalizableString _bossFinaleLoseDialogContent;
	public LocalizableString bossFinaleLoseDialogContent { get { return _bossFinaleLoseDialogContent; } }
	[SerializeField] LocalizableString _bossFinaleLoseDialogTip;
	public LocalizableString bossFinaleLoseDialogTip { get { return _bossFinaleLoseDialogTip; } }

	[SerializeField] LocalizableString _addTimeDialogTitle;
	/// <summary>
	/// The add-time fields have no Header of their own. In the Inspector they appear under the
	/// Season Finale Boss heading, though code reaches them like any other entry.
	/// </summary>
	public LocalizableString addTimeDialogTitle { get { return _addTimeDialogTitle; } }
	[SerializeField] LocalizableString _addTimeDialogDescriptionText;
	public LocalizableString addTimeDialogDescriptionText { get { return _addTimeDialogDescriptionText; } }
	[SerializeField] LocalizableString _addTimeDialogNoButtonText;
	public LocalizableString addTimeDialogNoButtonText { get { return _addTimeDialogNoButtonText; } }

	// Trading
	[SerializeField, Header("Trading")] LocalizableString _tradeDialogGotItText;
	/// <summary>
	/// Trade dialog labels and button texts, plus the completion dialog title and OK button.
	/// </summary>
	public LocalizableString tradeDialogGotItText { get { return _tradeDialogGotItText; } }
	[SerializeField] LocalizableString _tradeDialogNeedItText;
	public LocalizableString tradeDialogNeedItText { get { return _tradeDialogNeedItText; } }
	[SerializeField] LocalizableString _tradeDialogYouHaveText;
	public LocalizableString tradeDialogYouHaveText { get { return _tradeDialogYouHaveText; } }
	[SerializeField] LocalizableString _tradeDialogYesButtonText;
	public LocalizableString tradeDialogYesButtonText { get { return _tradeDialogYesButtonText; } }
	[SerializeField] LocalizableString _tradeDialogNoButtonText;
	public LocalizableString tradeDialogNoButtonText { get { return _tradeDialogNoButtonText; } }
	[SerializeField] LocalizableString _tradeDialogWaitButtonText;
	public LocalizableString tradeDialogWaitButtonText { get { return _tradeDialogWaitButtonText; } }
	[SerializeField] LocalizableString _tradeCompleteDialogTitleText;
	public LocalizableString tradeCompleteDialogTitleText { get { return _tradeCompleteDialogTitleText; } }
	[SerializeField] LocalizableString _tradeCompleteDialogOKButtonText;
	public LocalizableString tradeCompleteDialogOKButtonText { get { return _tradeCompleteDialogOKButtonText; } }

	// Purchases
	[SerializeField, Header("Purchases")] LocalizableString _purchaseSuccessful;
	/// <summary>
	/// The free label lives in this group and is read like any other entry.
	/// </summary>
	public LocalizableString purchaseSuccessful { get { return _purchaseSuccessful; } }
	[SerializeField] LocalizableString _purchaseSuccessfulMessage;
	public LocalizableString purchaseSuccessfulMessage { get { return _purchaseSuccessfulMessage; } }
	[SerializeField] LocalizableString _purchaseErrorMessage;
	public LocalizableString purchaseErrorMessage { get { return _purchaseErrorMessage; } }
	[SerializeField] LocalizableString _free;
	public LocalizableString free { get { return _free; } }

	// ZenDesk
	[SerializeField, Header("ZenDesk")] LocalizableString _zenDeskTitle;
	/// <summary>
	/// Labels for the help and support screens: title, content and four action buttons.
	/// </summary>
	public LocalizableString zenDeskTitle { get { return _zenDeskTitle; } }
	[SerializeField] LocalizableString _zenDeskContent;
	public LocalizableString zenDeskContent { get { return _zenDeskContent; } }
	[SerializeField] LocalizableString _zenDeskGetHelp;
	public LocalizableString zenDeskGetHelp { get { return _zenDeskGetHelp; } }
	[SerializeField] LocalizableString _zenDeskHelpCenter;
	public LocalizableString zenDeskHelpCenter { get { return _zenDeskHelpCenter; } }
	[SerializeField] LocalizableString _zenDeskCreateTicket;
	public LocalizableString zenDeskCreateTicket { get { return _zenDeskCreateTicket; } }
	[SerializeField] LocalizableString _zenDeskViewTickets;
	public LocalizableString zenDeskViewTickets { get { return _zenDeskViewTickets; } }

	// Goals
	[SerializeField, Header("Goals")] LocalizableString _goalCashRequired;
	/// <summary>
	/// One entry per goal type. The caller picks which entry matches a goal, and any counts or
	/// names shown with it are filled in by that caller.
	/// </summary>
	public LocalizableString goalCashRequired { get { return _goalCashRequired; } }
	[SerializeField] LocalizableString _goalCashCollectRequired;
	public LocalizableString goalCashCollectRequired { get { return _goalCashCollectRequired; } }
	[SerializeField] LocalizableString _goalLiquorCollectRequired;
	public LocalizableString goalLiquorCollectRequired { get { return _goalLiquorCollectRequired; } }
	[SerializeField] LocalizableString _goalSpendLiquorRequired;
	public LocalizableString goalSpendLiquorRequired { get { return _goalSpendLiquorRequired; } }
	[SerializeField] LocalizableString _goalSpendHashCoinsRequired;
	public LocalizableString goalSpendHashCoinsRequired { get { return _goalSpendHashCoinsRequired; } }
	[SerializeField] LocalizableString _goalCardsCollectRequired;
	public LocalizableString goalCardsCollectRequired { get { return _goalCardsCollectRequired; } }
	[SerializeField] LocalizableString _goalBusinessLevelRequired;
	public LocalizableString goalBusinessLevelRequired { get { return _goalBusinessLevelRequired; } }
	[SerializeField] LocalizableString _goalNumberOfBusinessLevelRequired;
	public LocalizableString goalNumberOfBusinessLevelRequired { get { return _goalNumberOfBusinessLevelRequired; } }
	[SerializeField] LocalizableString _goalCharacterToUpgrade;
	public LocalizableString goalCharacterToUpgrade { get { return _goalCharacterToUpgrade; } }
	[SerializeField] LocalizableString _goalBusinessToUpgrade;
	public LocalizableString goalBusinessToUpgrade { get { return _goalBusinessToUpgrade; } }
	[SerializeField] LocalizableString _goalNumberOfBusinessesToUpgrade;
	public LocalizableString goalNumberOfBusinessesToUpgrade { get { return _goalNumberOfBusinessesToUpgrade; } }
	[SerializeField] LocalizableString _goalNumberOfCharactersToUpgrade;
	public LocalizableString goalNumberOfCharactersToUpgrade { get { return _goalNumberOfCharactersToUpgrade; } }
	[SerializeField] LocalizableString _goalNumberOfBusinessUpgradesRequired;
	public LocalizableString goalNumberOfBusinessUpgradesRequired { get { return _goalNumberOfBusinessUpgradesRequired; } }
	[SerializeField] LocalizableString _goalNumberOfCharacterUpgradesRequired;
	public LocalizableString goalNumberOfCharacterUpgradesRequired { get { return _goalNumberOfCharacterUpgradesRequired; } }
	[SerializeField] LocalizableString _goalBusinessToPurchaseAutoCollect;
	public LocalizableString goalBusinessToPurchaseAutoCollect { get { return _goalBusinessToPurchaseAutoCollect; } }
	[SerializeField] LocalizableString _goalTotalCustomersRequired;
	public LocalizableString goalTotalCustomersRequired { get { return _goalTotalCustomersRequired; } }
	[SerializeField] LocalizableString _goalCustomersToPurchase;
	public LocalizableString goalCustomersToPurchase { get { return _goalCustomersToPurchase; } }
	[SerializeField] LocalizableString _goalBusinessToCollectFrom;
	public LocalizableString goalBusinessToCollectFrom { get { return _goalBusinessToCollectFrom; } }
	[SerializeField] LocalizableString _goalBusinessToOwn;
	public LocalizableString goalBusinessToOwn { get { return _goalBusinessToOwn; } }
	[SerializeField] LocalizableString _goalLowCratesToOpen;
	public LocalizableString goalLowCratesToOpen { get { return _goalLowCratesToOpen; } }
	[SerializeField] LocalizableString _goalMidCratesToOpen;
	public LocalizableString goalMidCratesToOpen { get { return _goalMidCratesToOpen; } }
	[SerializeField] LocalizableString _goalHighCratesToOpen;
	public LocalizableString goalHighCratesToOpen { get { return _goalHighCratesToOpen; } }
	[SerializeField] LocalizableString _goalTimerCratesToOpen;
	public LocalizableString goalTimerCratesToOpen { get { return _goalTimerCratesToOpen; } }
	[SerializeField] LocalizableString _goalBreakpointCratesToOpen;
	public LocalizableString goalBreakpointCratesToOpen { get { return _goalBreakpointCratesToOpen; } }
	[SerializeField] LocalizableString _goalNumberOfTradesRequired;
	public LocalizableString goalNumberOfTradesRequired { get { return _goalNumberOfTradesRequired; } }

	// Loading Screen
	[SerializeField, Header("Loading Screen")] RandomLocalizedStringArray _tips;
	/// <summary>
	/// Resolves a random loading tip through the pool, so two calls in a row return different tips
	/// when the pool holds at least two.
	/// </summary>
	public string GetRandomTip() { return _tips.GetRandomString(); }

	// Liquor Video Ads
	[SerializeField, Header("Liquor Video Ads")] LocalizableString _liquorVideoAdsDialogTitle;
	/// <summary>
	/// The liquor ad dialog's fixed labels. The varying dialog lines come from the two pools below.
	/// </summary>
	public LocalizableString liquorVideoAdsDialogTitle { get { return _liquorVideoAdsDialogTitle; } }
	[SerializeField] LocalizableString _liquorVideoAdsWatchVideo;
	public LocalizableString liquorVideoAdsWatchVideo { get { return _liquorVideoAdsWatchVideo; } }
	[SerializeField] LocalizableString _liquorVideoAdsWatchNow;
	public LocalizableString liquorVideoAdsWatchNow { get { return _liquorVideoAdsWatchNow; } }
	[SerializeField] LocalizableString _liquorVideoAdsCancel;
	public LocalizableString liquorVideoAdsCancel { get { return _liquorVideoAdsCancel; } }
	[SerializeField] LocalizableString _liquorVideoAdsHeresLiquor;
	public LocalizableString liquorVideoAdsHeresLiquor { get { return _liquorVideoAdsHeresLiquor; } }
	[SerializeField] RandomLocalizedStringArray _mapScreenVideoAdsGetLiquorDialog;
	/// <summary>
	/// Draws from the get-liquor pool. Its repeat tracking is separate from the awarded pool and
	/// the tips pool.
	/// </summary>
	public string GetRandomLiquorDialog() { return _mapScreenVideoAdsGetLiquorDialog.GetRandomString(); }
	[SerializeField] RandomLocalizedStringArray _mapScreenVideoAdsAwardedLiquorDialog;
	/// <summary>
	/// Draws from the awarded-liquor pool. It has its own _lastIndex, so calling the method above
	/// does not affect which line this returns.
	/// </summary>
	public string GetRandomAwardedLiquorDialog() { return _mapScreenVideoAdsAwardedLiquorDialog.GetRandomString(); }

	// Promos
	[SerializeField, Header("Promos")] LocalizableString _promoLastChance;
	/// <summary>
	/// Promo texts, including two format entries whose values are supplied by the caller.
	/// </summary>
	public LocalizableString promoLastChance { get { return _promoLastChance; } }
	[SerializeField] LocalizableString _promoNewCharacter;
	public LocalizableString promoNewCharacter { get { return _promoNewCharacter; } }
	[SerializeField] LocalizableString _promoCardCountFormat;
	public LocalizableString promoCardCountFormat { get { return _promoCardCountFormat; } }
	[SerializeField] LocalizableString _promoValueFormat;
	public LocalizableString promoValueFormat { get { return _promoValueFormat; } }
	[SerializeField] LocalizableString _promoBuyButton;
	public LocalizableString promoBuyButton { get { return _promoBuyButton; } }
	[SerializeField] LocalizableString _promoDontBuyButton;
	public LocalizableString promoDontBuyButton { get { return _promoDontBuyButton; } }

	// Trunk Confirm Dialog
	[SerializeField, Header("Trunk Confirm Dialog")] LocalizableString _crateConfirmDialogMessage;
	/// <summary>
	/// Amount entries for liquor, cards and cash are kept separately. The caller shows those
	/// matching the crate's contents.
	/// </summary>
	public LocalizableString crateConfirmDialogMessage { get { return _crateConfirmDialogMessage; } }
	[SerializeField] LocalizableString _crateConfirmLiquorAmount;
	public LocalizableString crateConfirmLiquorAmount { get { return _crateConfirmLiquorAmount; } }
	[SerializeField] LocalizableString _crateConfirmCardAmount;
	public LocalizableString crateConfirmCardAmount { get { return _crateConfirmCardAmount; } }
	[SerializeField] LocalizableString _crateConfirmCashAmount;
	public LocalizableString crateConfirmCashAmount { get { return _crateConfirmCashAmount; } }

	// Hashcoin Upsell Dialog
	[SerializeField, Header("Hashcoin Upsell Dialog")] LocalizableString _hashcoinUpsellTitle;
	/// <summary>
	/// Upsell dialog texts for getting hashcoins, with a separate free-hashcoins option.
	/// </summary>
	public LocalizableString hashcoinUpsellTitle { get { return _hashcoinUpsellTitle; } }
	[SerializeField] LocalizableString _hashcoinUpsellGetHashcoins;
	public LocalizableString hashcoinUpsellGetHashcoins { get { return _hashcoinUpsellGetHashcoins; } }
	[SerializeField] LocalizableString _hashcoinUpsellFreeHashcoins;
	public LocalizableString hashcoinUpsellFreeHashcoins { get { return _hashcoinUpsellFreeHashcoins; } }

	// Purchase Business Renovation Dialog
	[SerializeField, Header("Purchase Business Renovation Dialog")] LocalizableString _renovationPurchaseNoWay;
	/// <summary>
	/// Two renovation purchase texts, returned unresolved like the rest.
	/// </summary>
	public LocalizableString renovationPurchaseNoWay { get { return _renovationPurchaseNoWay; } }
	[SerializeField] LocalizableString _renovationPurchaseMissing;
	public LocalizableString renovationPurchaseMissing { get { return _renovationPurchaseMissing; } }

	// Confirm Exit Dialog
	[SerializeField, Header("Confirm Exit Dialog")] LocalizableString _confirmExitYup;
	/// <summary>
	/// Title, content and confirm button for the exit prompt. The field order here differs from the
	/// usual title-first order but has no effect on access.
	/// </summary>
	public LocalizableString confirmExitYup { get { return _confirmExitYup; } }
	[SerializeField] LocalizableString _confirmExitContentText;
	public LocalizableString confirmExitContentText { get { return _confirmExitContentText; } }
	[SerializeField] LocalizableString _confirmExitTitle;
	public LocalizableString confirmExitTitle { get { return _confirmExitTitle; } }

	/// <summary>
	/// Resolves the display name for a currency at call time. Cash, HashCoins and Liquor each map
	/// to their Currency group entry.
	/// </summary>
	public string GetCurrencyString(UserData.Currency currency)
	{
		switch (currency)
		{
			case UserData.Currency.Cash:
				return _currencyCash.GetLocalized();
			case UserData.Currency.HashCoins:
				return _currencyHashCoins.GetLocalized();
			case UserData.Currency.Liquor:
				return _currencyLiquors.GetLocalized();
			// Any value not listed above, such as an enum member added later, shows the cash name,
			// so a missing case here would pass silently.
			default:
				return _currencyCash.GetLocalized();
		}
	}

	/// <summary>
	/// Resolves a rarity name at call time. Each of the four listed rarities maps to its own entry
	/// in the Rarity group.
	/// </summary>
	public string GetRarityString(ItemRarity rarity)
	{
		switch (rarity)
		{
			case ItemRarity.Common:
				return _rarityCommon.GetLocalized();
			case ItemRarity.Rare:
				return _rarityRare.GetLocalized();
			case ItemRarity.Epic:
				return _rarityEpic.GetLocalized();
			case ItemRarity.Legendary:
				return _rarityLegendary.GetLocalized();
			// Reads through the rarityCommon property instead of the field. It returns the same
			// object, so unlisted rarities display as common.
			default:
				return rarityCommon.GetLocalized();
		}
	}
	#endregion
}
