/*
 * Defines one season as an editor asset. It lists the active businesses and trades, the store
 * crates, time skips and cards, goals in easy, medium and hard tiers, plot point sequences keyed
 * by goal count, and boss references. Most entries are weak asset references, and the list
 * properties build a new List from their current assets on every read. Preload coroutines load the
 * goal targets with their reward crates and the active business data. The Unload methods release
 * references, releasing nested assets through their owner first.
 */
using SoltaVex.Core;
using SoltaVex.Services.Localization;
using SoltaVex.Features.Orders;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.ThirdParty.TaskManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(fileName = "SeasonData_",
					menuName = "Game/Activity/Data/Season",
					order = 1)]
public class SeasonData : ScriptableObject
{
	#region SeasonStoreCrateData
	/// <summary>
	/// One purchasable store crate: the crate reference plus the currency and price it costs.
	/// </summary>
	[Serializable]
	public class SeasonalStoreCrateData
	{
		[WeakReference][SerializeField] AssetReferenceCrateData _crateDataAssetReference = null;
		[SerializeField] UserData.Currency _purchaseCurrency = UserData.Currency.None;
		[SerializeField] double _purchasePrice = 0;

		#region Properties
		public CrateData crateData { get { return _crateDataAssetReference.asset; } }
		public UserData.Currency purchaseCurrency { get { return _purchaseCurrency; } }
		public double purchasePrice { get { return _purchasePrice; } }
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns whether the given user can pay the price in the crate's currency, and an equal
		/// amount is enough. Hash coins are rounded to the nearest whole number first, so 9.6 coins
		/// count as 10 and meet a price of 10. A USD price always returns true, while None or any
		/// other currency falls through to false.
		/// </summary>
		public bool CanAfford(UserData user)
		{
			switch (_purchaseCurrency)
			{
				case UserData.Currency.Cash:
					if (user.cash >= purchasePrice) return true;
					break;
				case UserData.Currency.HashCoins:
					if (((int)(user.hashCoins + 0.5f)) >= purchasePrice) return true;
					break;
				case UserData.Currency.Liquor:
					if (user.liquors >= purchasePrice) return true;
					break;
				case UserData.Currency.USD:
					return true;
			}

			return false;
		}

		public void UnloadCrateDataReference()
		{
			_crateDataAssetReference.Unload();
		}
		#endregion
	}
	#endregion

	#region GoalPlotPointData
	/// <summary>
	/// Links a goals-completed count to the plot point sequence tied to it.
	/// </summary>
	[Serializable]
	public class GoalPlotPointData
	{
		[SerializeField] int _goalsCompleted = 0;
		[WeakReference][SerializeField] AssetReferencePlotPointSequenceData _plotPointSequenceDataAssetReference = null;

		#region Properties
		public int goalsCompleted { get { return _goalsCompleted; } }
		public PlotPointSequenceData plotPointSequenceData { get { return _plotPointSequenceDataAssetReference.asset; } }
		#endregion

		#region Public Methods
		public void UnloadPlotPointReference()
		{
			_plotPointSequenceDataAssetReference.Unload();
		}
		#endregion
	}
	#endregion

	#region Season Fields
	[SerializeField] LocalizableString _displayName = null;
	[SerializeField] LocalizableString _description = null;

	[WeakReference][SerializeField] AssetReferenceActiveBusinessData[] _activeBusinessesAssetReference = null;
	[WeakReference][SerializeField] AssetReferenceTradeData[] _availableTradeDataAssetReference = null;
	[SerializeField] int _tradeSpawnIntervalMin = 0;
	[SerializeField] int _tradeSpawnIntervalMax = 0;
	[WeakReference][SerializeField] AssetReferenceCrateData _crateDataAssetReference = null;
	[WeakReference][SerializeField] AssetReferencePlotPointSequenceData _introPlotPointSequenceDataAssetReference = null;
	[SerializeField] int _startingCash = 0;

	// User can have up to maxSimultaneousGoals active at once.
	[SerializeField] [Range(1, 3)] [Header("Goal Settings")] int _maxSimultaneousGoals = 3;

	[SerializeField] [Header("Boss Settings")] 
    [WeakReference]  AssetReferenceFinaleBossData _finaleBossDataAssetReference = null;
    [WeakReference][SerializeField]
    AssetReferenceBossData _bossDataForEventsAssetReference = null;

	[SerializeField] [Header("Store Settings")] List<SeasonalStoreCrateData> _storeTrunkCrates = null;
	[SerializeField] List<TimeSkipCardData> _storeTimeSkips = null;
	[WeakReference][SerializeField] AssetReferenceCardData[] _storeCardsAssetReference = null;

	[WeakReference][SerializeField] AssetReferenceGoalTargetData[] _easyGoalsAssetReference = null;
	[WeakReference][SerializeField] AssetReferenceGoalTargetData[] _mediumGoalsAssetReference = null;
	[WeakReference][SerializeField] AssetReferenceGoalTargetData[] _hardGoalsAssetReference = null;

	[SerializeField] List<GoalPlotPointData> _goalPlotPoints = null;
	[WeakReference][SerializeField] AssetReferencePlotPointSequenceData _endSeasonPlotPointSequenceDataAssetReference = null;
	[SerializeField] int _goalsUntilComplete = 0;
	#endregion

	#region Properties
	public string displayName { get { return _displayName; } }
	public string description { get { return _description; } }
	/// <summary>
	/// Each read builds a fresh list from the references' current assets. Callers can change the
	/// returned list without touching the references, and every read repeats the projection.
	/// </summary>
	public List<ActiveBusinessData> activeBusinesses { get { return _activeBusinessesAssetReference.Select(activeBusiness => activeBusiness.asset).ToList(); } }
	public List<TradeData> availableTradeData { get { return _availableTradeDataAssetReference.Select(tradeData => tradeData.asset).ToList(); } }
	public int tradeSpawnIntervalMin { get { return _tradeSpawnIntervalMin; } }
	public int tradeSpawnIntervalMax { get { return _tradeSpawnIntervalMax; } }
	public CrateData crateData { get { return _crateDataAssetReference.asset; } }
	public PlotPointSequenceData introPlotPointSequenceData { get { return _introPlotPointSequenceDataAssetReference.asset; } }
	public int startingCash { get { return _startingCash; } }

	public FinaleBossData finaleBossData { get { return _finaleBossDataAssetReference.asset; } }
    public BossData bossDataForEvents { get { return _bossDataForEventsAssetReference.asset; } }

	public List<SeasonalStoreCrateData> storeTrunkCrates { get { return _storeTrunkCrates; } }
	public List<TimeSkipCardData> storeTimeSkips { get { return _storeTimeSkips; } }
	public List<CardData> storeCards { get { return _storeCardsAssetReference.Select(cardData => cardData.asset).ToList(); } }

	public int maxSimultaneousGoals { get { return _maxSimultaneousGoals; } }
	public List<GoalTargetData> easyGoals { get { return _easyGoalsAssetReference.Select(goalTargetData => goalTargetData.asset).ToList(); } }
	public List<GoalTargetData> mediumGoals { get { return _mediumGoalsAssetReference.Select(goalTargetData => goalTargetData.asset).ToList(); } }
	public List<GoalTargetData> hardGoals { get { return _hardGoalsAssetReference.Select(goalTargetData => goalTargetData.asset).ToList(); } }

	public List<GoalPlotPointData> goalPlotPoints { get { return _goalPlotPoints; } }
	public PlotPointSequenceData endSeasonPlotPointSequenceData { get { return _endSeasonPlotPointSequenceDataAssetReference.asset; } }
	public int goalsUntilComplete { get { return _goalsUntilComplete; } }

	/// <summary>
	/// Counts goal references in all three tiers without loading them; for example, 4 easy, 3
	/// medium and 2 hard give 9.
	/// </summary>
	public int totalGoalsInSeason
	{
		get
		{
			return _easyGoalsAssetReference.Length +
					_mediumGoalsAssetReference.Length +
					_hardGoalsAssetReference.Length;
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Returns the sequence of the first entry whose goalsCompleted equals goalNumber, so with
	/// duplicate counts the earlier entry wins. Returns null when no entry matches.
	/// </summary>
	public PlotPointSequenceData GetGoalPlotPointSequenceData(int goalNumber)
	{
		for (int i = 0; i < _goalPlotPoints.Count; i++)
		{
			if (_goalPlotPoints[i].goalsCompleted == goalNumber)
				return _goalPlotPoints[i].plotPointSequenceData;
		}

		return null;
	}

	/// <summary>
	/// Compares against the businessData of each active business asset, so those assets must be
	/// available when this runs. GetActiveBusinessData below does the same scan and returns the
	/// asset instead of true.
	/// </summary>
	public bool IsBusinessActive(BusinessData businessData)
	{
		for(int i = 0; i < _activeBusinessesAssetReference.Length; i++)
		{
			if (_activeBusinessesAssetReference[i].asset.businessData == businessData)
				return true;
		}

		return false;
	}

	public ActiveBusinessData GetActiveBusinessData(BusinessData businessData)
	{
		for(int i = 0; i < _activeBusinessesAssetReference.Length; i++)
		{
			if (_activeBusinessesAssetReference[i].asset.businessData == businessData)
				return _activeBusinessesAssetReference[i].asset;
		}

		return null;
	}

	/// <summary>
	/// Returns true at the first store trunk crate whose crate type is Timer, and false otherwise.
	/// </summary>
	public bool HasTimedCrates()
	{
		// Check if there are timed crates to spawn
		foreach (SeasonalStoreCrateData crateData in _storeTrunkCrates)
		{
			if (crateData.crateData.crateType == CrateType.Timer)
			{
				return true;
			}
		}
		return false;
	}

	

	/// <summary>
	/// Returns the Coroutine handed back by starting the preload as a TaskManager task, so callers
	/// can yield on it.
	/// </summary>
	public Coroutine PreloadGoalTargetData()
	{
		return TaskManager.CreateTask(PreloadGoalTargetDataCoroutine()).Start();
	}

	/// <summary>
	/// The tiers load strictly in turn: easy finishes before medium starts, and medium before hard.
	/// </summary>
	private IEnumerator PreloadGoalTargetDataCoroutine()
	{
		// Preload goalTargets
		yield return TaskManager.CreateTask(PreloadGoalTargetArray(_easyGoalsAssetReference)).Start();
		yield return TaskManager.CreateTask(PreloadGoalTargetArray(_mediumGoalsAssetReference)).Start();
		yield return TaskManager.CreateTask(PreloadGoalTargetArray(_hardGoalsAssetReference)).Start();
	}

	private IEnumerator PreloadGoalTargetArray(AssetReferenceGoalTargetData[] goalData)
	{
		// Each goal is loaded and awaited before its reward crate is preloaded through the loaded
		// asset. A goal that fails to load only logs a warning, and the loop goes on to the next
		// goal.
		foreach (AssetReferenceGoalTargetData goal in goalData)
		{
			yield return goal.LoadAsyncCoroutine();

			if (goal.IsAssetLoaded)
				yield return goal.asset.PreloadRewardCrate();
			else
				Debug.LogWarningFormat("Could load GoalTargetData at path: {0}", goal.path);
		}
	}

    /// <summary>
    /// For every goal in all three tiers, the reward crate is unloaded before the goal reference
    /// itself. The crate is reached through the goal's asset.
    /// </summary>
    private void UnloadGoalTargetData()
	{
		foreach (AssetReferenceGoalTargetData goalTargetData in _easyGoalsAssetReference)
		{
			goalTargetData.asset.UnloadRewardCrate();
			goalTargetData.Unload();
		}
		foreach (AssetReferenceGoalTargetData goalTargetData in _mediumGoalsAssetReference)
		{
			goalTargetData.asset.UnloadRewardCrate();
			goalTargetData.Unload();
		}
		foreach (AssetReferenceGoalTargetData goalTargetData in _hardGoalsAssetReference)
		{
			goalTargetData.asset.UnloadRewardCrate();
			goalTargetData.Unload();
		}
	}

	public Coroutine PreloadActiveBusinessData()
	{
		return TaskManager.CreateTask(PreloadActiveBusinessDataCoroutine()).Start();
	}

	/// <summary>
	/// For each active business, the reference is loaded first. Its own Preload then loads the
	/// business, breakpoint crate and required character it points to, one business at a time.
	/// </summary>
	private IEnumerator PreloadActiveBusinessDataCoroutine()
	{
		// Preload activeBusinessData
		foreach (AssetReferenceActiveBusinessData activeBusinessData in _activeBusinessesAssetReference)
		{
			yield return activeBusinessData.LoadAsyncCoroutine();
			yield return activeBusinessData.asset.Preload();
		}
	}

    /// <summary>
    /// Each business asset releases its nested references before its own reference is unloaded,
    /// because those nested references are reached through the asset.
    /// </summary>
    private void UnloadActiveBusinessData()
	{
		foreach (AssetReferenceActiveBusinessData activeBusinessData in 
			_activeBusinessesAssetReference)
		{
			activeBusinessData.asset.Unload();
			activeBusinessData.Unload();
		}
	}
    /// <summary>
	/// Unloads the intro sequence during season transitions
	/// Not required for seasons 0 and 1 but serves as a safeguard for continuing
	/// a saved game where the season incremented but the game still has
	/// the reference to the intro sequence
	/// </summary>
	public void UnloadIntroSequence()
    {
        _introPlotPointSequenceDataAssetReference.Unload();
    }

	/// <summary>
	/// Unloads all remaining assets - should only be called before
	/// shutting down or returning to main menu
	/// </summary>
	public void UnloadAllAssetReferences()
	{
		// The intro sequence is not released here; UnloadIntroSequence handles it. Store time
		// skips are held as direct references, so there is nothing to unload for them.
		_crateDataAssetReference.Unload();

		_finaleBossDataAssetReference.Unload();
        _bossDataForEventsAssetReference.Unload();

		_endSeasonPlotPointSequenceDataAssetReference.Unload();

		// The typed reference arrays pass as IEnumerable<AssetReference<T>> through array
		// covariance, since each typed reference is an AssetReference<T>.
		UnloadAssetReferences<ActiveBusinessData>(_activeBusinessesAssetReference);
		UnloadAssetReferences<TradeData>(_availableTradeDataAssetReference);
		UnloadAssetReferences<CardData>(_storeCardsAssetReference);

		UnloadGoalTargetData();
		UnloadActiveBusinessData();

		foreach (SeasonalStoreCrateData storeData in _storeTrunkCrates)
		{
			storeData.UnloadCrateDataReference();
		}

		foreach (GoalPlotPointData goalPlotData in _goalPlotPoints)
		{
			goalPlotData.UnloadPlotPointReference();
		}
	}

	/// <summary>
	/// A null collection is ignored, and every reference in a non-null one is unloaded.
	/// </summary>
	private void UnloadAssetReferences<T>(IEnumerable<AssetReference<T>> references)
		where T : UnityEngine.Object
	{
		if (references != null)
		{
			foreach (AssetReference<T> reference in references)
			{
				reference.Unload();
			}
		}
  }

	/// <summary>
	/// Looks for any store crate the current user could buy now. Timer crates are skipped. The rest
	/// follow CanAfford's currency rules against UserData.current: hash coins are rounded to the
	/// nearest whole number first, and any USD-priced non-timer crate makes this true at once.
	/// </summary>
	public bool HasAffordableCrates()
	{
		foreach(SeasonalStoreCrateData storeData in _storeTrunkCrates)
		{
			switch(storeData.crateData.crateType)
			{
				case CrateType.Timer:
					break;
				default:
					switch(storeData.purchaseCurrency)
					{
						case UserData.Currency.Liquor:
							if (UserData.current.liquors >= storeData.purchasePrice)
								return true;
							break;
						case UserData.Currency.Cash:
							if (UserData.current.cash >= storeData.purchasePrice)
								return true;
							break;
						case UserData.Currency.HashCoins:
							if (((int)(UserData.current.hashCoins + 0.5f)) >= storeData.purchasePrice)
								return true;
							break;
						case UserData.Currency.USD:
							return true;
				}
				break;
			}
		}

		return false;
	}
	#endregion
}
