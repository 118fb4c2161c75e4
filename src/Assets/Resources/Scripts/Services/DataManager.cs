/*
 * Loads the game's static data and configuration assets one after another inside a coroutine, then
 * starts the services and signals that the game is ready. LoadDataAndServicesAsync waits for the
 * "data" bundle and sets up localization first. It then fills the character, business and season
 * lists and loads each configuration asset, preloading the ones that need it. Finally it waits for
 * the current user data to exist, preloads that user's season and hands off to
 * InitializeCoroutine. The character and business lookups scan the lists set by the preload
 * coroutines, so they work only after those steps; dialog prefab references are indexed by file
 * name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SoltaVex.Services.Debugging;
using SoltaVex.Services.Localization;

public class DataManager : SoltaVex.Singleton<DataManager> {

	/// <summary>
	/// Set only at the end of InitializeCoroutine, after services are initialized and the user is
	/// activated.
	/// </summary>
	private bool _isInitialized;
	public bool isInitialized { get { return _isInitialized; } }

	/// <summary>
	/// Set as soon as LocalizationManager has its library, well before full initialization, so
	/// localized text can be used while the remaining data is still loading.
	/// </summary>
	private bool _isLocalizationInitialized;
	public bool isLocalizationInitialized { get { return _isLocalizationInitialized; } }

	public event Action onInitialized;

	/// <summary>
	/// Filled in LoadDataAndServicesAsync and null until then, so the dialog lookup and unload
	/// methods must not be called earlier.
	/// </summary>
	private Dictionary<string, AssetReferencePrefab> _dialogPrefabMap;

	public CoreConfigurationData coreConfigurationData { get; private set; }
	public NotificationConfigurationData notificationConfigurationData;
	public LootConfigurationSettings lootConfigurationData { get; private set; }
	public StoreConfigurationData storeConfigurationData { get; private set; }
	public PurchaseConfigurationData purchaseConfigurationData { get; private set; }
	public BossConfigurationData bossConfigurationData { get; private set; }
	public AudioConfigurationData audioConfigurationData { get; private set; }
	public MapConfigurationData mapConfigurationData { get; private set; }
	public PromoConfigurationData promoConfigurationData { get; private set; }
	public AdMediationConfigurationData adMediationConfigurationData { get; private set; }
	public OfferwallConfigurationData offerwallConfigurationData { get; private set; }

	public IEnumerable<CharacterData> allCharacterDatas { get; private set; }
	/// <summary>
	/// A deferred Where filter: only characters whose specialCharacter is not None, and it is
	/// re-evaluated on each enumeration.
	/// </summary>
	public IEnumerable<CharacterData> defaultCharacterDatas { get; private set; }
	public IEnumerable<BusinessData> allBusinessDatas { get; private set; }
	/// <summary>
	/// Unlike defaultCharacterDatas, this applies no filter and yields every business.
	/// </summary>
	public IEnumerable<BusinessData> defaultBusinessDatas { get; private set; }

	public IEnumerable<SeasonData> allSeasonDatas { get; private set; }

	public UILocalizationSettings uiLocalizationSettings { get; private set; }
    public AdBonusData adBonusData { get; private set; }
	public LocalizationMetaData localizationMetaData { get; private set; }
    public LocalizationLibrary localizationLibrary { get; private set; }

    public IEnumerator LoadDataAndServicesAsync() {
		// Polls once per frame until the bundle reports loaded; the data loads below run only
		// after it.
		while (!SoltaVex.Core.AssetManager.Instance.IsBundleLoaded("data")) {
			yield return null;
		}

		EconomyService economyService = ServiceManager.instance.GetComponent<EconomyService>();
		economyService.enabled = true;

		// The three localization assets are loaded first because LocalizationManager.Init and
		// SetLibrary below read them. These calls and the character list pass Debug.Log as the
		// third argument, while the later loads pass null.
		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<LocalizationMetaData>("LocalizationMetaData.asset", (data) => localizationMetaData = data, SoltaVex.Services.Debugging.Debug.Log);
        yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<LocalizationLibrary>("english.asset", (data) => localizationLibrary = data, SoltaVex.Services.Debugging.Debug.Log);
		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<UILocalizationSettings>("UILocalizationSettings.asset", (data) => uiLocalizationSettings = data, SoltaVex.Services.Debugging.Debug.Log);

        // Init with the metadata must come before SetLibrary; both values were assigned by the
        // load callbacks above.
        LocalizationManager.Init(localizationMetaData);
        LocalizationManager.Instance.SetLibrary(localizationLibrary);
		_isLocalizationInitialized = true;

		CharacterDataSortedList characterDataSortedList = null;
		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<CharacterDataSortedList>("CharacterDataList", (list) => characterDataSortedList = list, SoltaVex.Services.Debugging.Debug.Log);

		// Builds allCharacterDatas and defaultCharacterDatas, which the character lookup methods
		// depend on.
		yield return SoltaVex.ThirdParty.TaskManager.TaskManager.CreateTask(PreloadCharacterData(characterDataSortedList)).Start();

        BusinessDataSortedList businessDataSortedList = null;
        yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<BusinessDataSortedList>("BusinessDataList", (list) => businessDataSortedList = list, null);

        yield return SoltaVex.ThirdParty.TaskManager.TaskManager.CreateTask(PreloadBusinessData(businessDataSortedList)).Start();

		SeasonDataSortedList seasonDataSortedList = null;
		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<SeasonDataSortedList>("SeasonDataList", (list) => seasonDataSortedList = list, null);
        // Seasons are not preloaded here; only the user's own season is preloaded further down.
        allSeasonDatas = seasonDataSortedList.SeasonData.AsEnumerable();

        yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<CoreConfigurationData>("CoreSettings.asset", (data) => coreConfigurationData = data, null);



		// Must finish before the dialog map is built, since the loop reads assetReferenceDialogs.
		yield return coreConfigurationData.PreloadAssets();

		_dialogPrefabMap = new Dictionary<string, AssetReferencePrefab>();
		// Entries with an empty path are skipped. The key is the file name without its extension,
		// so "Dialogs/ShopDialog.prefab" becomes "ShopDialog". Two paths with the same file name
		// make Dictionary.Add throw.
		for (int i = 0; i < coreConfigurationData.assetReferenceDialogs.Length; i++) {
			if(!string.IsNullOrEmpty(coreConfigurationData.assetReferenceDialogs[i].path)) {
				string assetName = Path.GetFileNameWithoutExtension(coreConfigurationData.assetReferenceDialogs[i].path);
				_dialogPrefabMap.Add(assetName, coreConfigurationData.assetReferenceDialogs[i]);
			}
		}

		// Loot settings come from Resources rather than the asset bundle and are polled each frame
		// until done. The "as" cast leaves the property null if the asset is missing or of another
		// type.
		ResourceRequest request = Resources.LoadAsync<LootConfigurationSettings>("Data/Settings/LootSettings");
		while(!request.isDone) {
			yield return null;
		}
		lootConfigurationData = request.asset as LootConfigurationSettings;

		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<StoreConfigurationData>("StoreSettings.asset", (data) => storeConfigurationData = data, null);
		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<PurchaseConfigurationData>("PurchaseSettings.asset", (data) => purchaseConfigurationData = data, null);
		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<NotificationConfigurationData>("NotificationSettings.asset", (data) => notificationConfigurationData = data, null);
		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<BossConfigurationData>("BossSettings.asset", (data) => bossConfigurationData = data, null);
		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<AudioConfigurationData>("AudioSettings.asset", (data) => audioConfigurationData = data, null);
		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<MapConfigurationData>("MapSettings.asset", (data) => mapConfigurationData = data, null);
		// Map and promo settings each need their own preload step after they are loaded.
		yield return mapConfigurationData.Preload();

        yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<PromoConfigurationData>("PromoSettings.asset", (data) => promoConfigurationData = data, null);
		yield return promoConfigurationData.PreloadAssets();

		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<AdMediationConfigurationData>("AdMediationSettings.asset", (data) => adMediationConfigurationData = data, null);
		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<OfferwallConfigurationData>("OfferwallSettings.asset", (data) => offerwallConfigurationData = data, null);
		yield return SoltaVex.Core.AssetManager.Instance.GetAssetAsync<AdBonusData>("DefaultAdBonus.asset", (data) => adBonusData = data, null);

		// Waits until user data exists, because the season index read next comes from it.
		yield return new WaitWhile(() => UserData.current == null);
		int season = UserData.current.seasonIndex;
		// ElementAt throws if seasonIndex is outside the season list; the null check below covers
		// only a null entry.
		SeasonData seasonData = SoltaVex.Singleton<DataManager>.instance.allSeasonDatas.ElementAt(season);
		
		if (seasonData != null) {
			yield return seasonData.PreloadGoalTargetData();
			yield return seasonData.PreloadActiveBusinessData();
		}

		// Runs before services start; its counterpart PostServicesInitialization runs in
		// InitializeCoroutine once ServiceManager has initialized.
		UserData.current.PreServicesInitialization();

		yield return SoltaVex.ThirdParty.TaskManager.TaskManager.CreateTask(InitializeCoroutine()).Start();
	}

	/// <summary>
	/// The order is: services initialize, then user data post-initialization, then user activation,
	/// and only then the flag and event, so listeners see a fully set-up game.
	/// </summary>
	private IEnumerator InitializeCoroutine() {
		yield return ServiceManager.instance.Initialize();

		UserData.current.PostServicesInitialization();
		User user = BaseGameController.instance.user;
        user.Activate();

		_isInitialized = true;

		// Handlers subscribed after this point are not called, so late callers should check
		// isInitialized instead.
		if (onInitialized != null)
			onInitialized();
	}

	/// <summary>
	/// A linear scan comparing the asset name exactly; returns null when nothing matches.
	/// </summary>
	public CharacterData GetCharacterData(string id) {
		foreach (CharacterData character in allCharacterDatas) {
			if (character.name == id) {
				return character;
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the first character whose upgrade card has this type, or null.
	/// </summary>
	public CharacterData GetCharacterDataFromCardType(CardType cardType) {
		foreach (CharacterData character in allCharacterDatas) {
			if (character.upgradeCardData.cardType == cardType) {
				return character;
			}
		}

		return null;
	}

	public BusinessData GetBusinessDataFromCardType(CardType cardType) {
		return allBusinessDatas.FirstOrDefault(data => data.upgradeCardData.cardType == cardType);
	}

	public BusinessData GetBusinessDataFromName(string name) {
		return allBusinessDatas.FirstOrDefault(data => data.name == name);
	}

	/// <summary>
	/// Looks up by file name without extension and returns null for unknown names.
	/// </summary>
	public AssetReferencePrefab GetDialogAssetReference(string dialogPrefabName) {
		AssetReferencePrefab dialog;
		if(_dialogPrefabMap.TryGetValue(dialogPrefabName, out dialog)) {
			return dialog;
		}
		return null;
	}

	/// <summary>
	/// Unknown names are ignored. The entry stays in the map, so the same reference can be fetched
	/// again after unloading.
	/// </summary>
	public void UnloadDialogAssetReference(string dialogPrefabName) {
		AssetReferencePrefab dialog;
		if(_dialogPrefabMap.TryGetValue(dialogPrefabName, out dialog)) {
			dialog.Unload();
		}
	}

	/// <summary>
	/// Finds the data entry whose upgradeCardData compares equal with == to the upgradeable's card
	/// data. Types other than Character and Business are logged as errors and return null.
	/// </summary>
	public ICardDisplayData GetCardDisplayDataForUpgradeable(IUpgradeable upgradeable) {

		if(upgradeable.GetUpgradeableType() == UpgradeableType.Character) {
			return allCharacterDatas.FirstOrDefault(data => data.upgradeCardData == upgradeable.GetCardData());
		}

		else if (upgradeable.GetUpgradeableType() == UpgradeableType.Business) {
			return allBusinessDatas.FirstOrDefault(data => data.upgradeCardData == upgradeable.GetCardData());
		}

		SoltaVex.Services.Debugging.Debug.LogErrorFormat("Trying to find CardDisplayData for unknown UpgradeableType: {0}!", upgradeable.GetUpgradeableType());
		return null;
	}

	/// <summary>
	/// Characters are checked before businesses, so a card type used by both resolves to Character.
	/// A type used by neither throws.
	/// </summary>
	public UpgradeableType GetUpgradeableTypeForFromCardType(CardType cardType) {
		CharacterData characterData = allCharacterDatas.FirstOrDefault(data => data.upgradeCardData.cardType == cardType);

		if (characterData != null) {
			return UpgradeableType.Character;
		}

		BusinessData businessData = allBusinessDatas.FirstOrDefault(data => data.upgradeCardData.cardType == cardType);

		if (businessData != null) {
			return UpgradeableType.Business;
		}

		throw new Exception(string.Format("Unexpected CardType: {0}", cardType));
	}

	/// <summary>
	/// Runs the list's own Preload before reading its characterData array, then preloads each
	/// character in turn.
	/// </summary>
	private IEnumerator PreloadCharacterData(CharacterDataSortedList characterDataList) {
		yield return characterDataList.Preload();

		allCharacterDatas = characterDataList.characterData.AsEnumerable();
		defaultCharacterDatas = allCharacterDatas.Where(characterData => characterData.specialCharacter != SpecialCharacter.None);

		foreach (CharacterData characterData in allCharacterDatas) {
			yield return characterData.Preload();	
		}
	}

	/// <summary>
	/// Same sequence as PreloadCharacterData: preload the list, expose its array, then preload each
	/// business in turn.
	/// </summary>
	private IEnumerator PreloadBusinessData(BusinessDataSortedList businessDataList) {
		yield return businessDataList.Preload();

		allBusinessDatas = businessDataList.businessData.AsEnumerable();
		defaultBusinessDatas = allBusinessDatas.Select(businessData => businessData);

		foreach (BusinessData businessData in allBusinessDatas) {
			yield return businessData.Preload();
		}
	}
}
