/*
 * Tracks the season picked by the saved season index and runs the end-of-season flow. Once the
 * goal count reaches the season's threshold, a chain of coroutines plays an optional ending plot
 * point, the finale boss dialog and the reward crate dialog. It then waits for character
 * presentations to end, resets the user on ascension, offers a starter pack, shows the new-season
 * dialog and queues the intro plot point with SequenceService. Goal lookups classify a target by
 * which of the season's easy, medium or hard lists holds it. Dialog steps set a local flag in a
 * close callback and poll it with WaitUntil.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SoltaVex.RalleTo.Features.PlotPoints;

public class SeasonService : ServiceBase
{
	private SeasonData _currentSeasonData;
	public SeasonData currentSeasonData
	{
		get { return _currentSeasonData; }
	}

    private static SeasonService _instance;
    public static SeasonService instance
    {
        get
        {
            // Finds the first active SeasonService in the scene on first access and caches it; if
            // none exists the result is null and the search runs again on the next access.
            _instance = _instance ?? GameObject.FindObjectOfType<SeasonService>();
            return _instance;
        }
    }

	/// <summary>
	/// Seasonal promo activated during the ascension flow by TryShowStarterPackDialog; if it has a
	/// trigger plot point, that plot point is queued after the intro sequence and the field is
	/// cleared once it plays.
	/// </summary>
	private SeasonalPromoData _newSeasonPromo;

	/// <summary>
	/// Set to true by EndSeason just before the finale starts and reset inside the boss dialog's
	/// creation callback, so it stays true between the finale starting and the boss dialog
	/// appearing.
	/// </summary>
	private bool _bossFightPending = false;
	public bool bossFightPending
	{
		get { return _bossFightPending; }
		set { _bossFightPending = value; }
	}

	public override void Initialize()
	{
		base.Initialize();
		UpdateSeason();
	}

	public void UpdateSeason()
	{
		// Cleared first so an out-of-range index leaves no season selected: with 3 season assets
		// and seasonIndex 3, the data stays null and the new-season handlers are not called.
		_currentSeasonData = null;

		List<SeasonData> seasonDatas = SoltaVex.Singleton<DataManager>.instance.allSeasonDatas.ToList();
		if(seasonDatas.Count > UserData.current.seasonIndex)
		{
			_currentSeasonData = seasonDatas[UserData.current.seasonIndex];
			CoryManager.Instance.HandleNewSeason();
			UserData.current.tradeState.UpdateCurrentTrade();
		}
	}

	public void EndSeason()
	{
		// The finale only starts once the user's goal count has reached goalsUntilComplete; below
		// that the call does nothing.
		if(UserData.current.goal >= _currentSeasonData.goalsUntilComplete)
		{
			_bossFightPending = true;
			StartCoroutine(EndSeasonSequence());
		}
	}

	public void ResumeBossFight()
	{
		// Skips the ending plot point and restarts at boss fight initialization.
		StartCoroutine(BossCrateAndPromoSequence());
	}

	public GoalType GetTypeForGoal( GoalTargetData targetData )
	{
		// Lists are checked easy, then medium, then hard, so a target in several lists reports the
		// first match; a target in none gives None.
		if(_currentSeasonData.easyGoals.Contains(targetData))
		{
			return GoalType.Easy;
		}
		if(_currentSeasonData.mediumGoals.Contains(targetData))
		{
			return GoalType.Medium;
		}
		if(_currentSeasonData.hardGoals.Contains(targetData))
		{
			return GoalType.Hard;
		}
		return GoalType.None;
	}

	public int GetGoalIndexForChain( GoalTargetData targetData, GoalType goalType )
	{
		// Returns the target's position in the list for the given type, or -1 when it is not in
		// that list or the type is None.
		switch(goalType)
		{
		case GoalType.Easy :
			return _currentSeasonData.easyGoals.IndexOf( targetData );
		case GoalType.Medium :
			return _currentSeasonData.mediumGoals.IndexOf( targetData );
		case GoalType.Hard :
			return _currentSeasonData.hardGoals.IndexOf( targetData );
		case GoalType.None :
		default :
			return -1;
		}
	}

	public int GetTotalGoalsForType( GoalType goalType )
	{
		switch(goalType)
		{
			case GoalType.Easy :
				return _currentSeasonData.easyGoals.Count;
			case GoalType.Medium :
				return _currentSeasonData.mediumGoals.Count;
			case GoalType.Hard :
				return _currentSeasonData.hardGoals.Count;
			case GoalType.None :
			default :
				return 0;
		}
	}

	public GoalTargetData GetGoalTargetData(GoalType goalType, int goalIndex)
	{
		List<GoalTargetData> list = null;
		switch(goalType)
		{
		case GoalType.Easy :
			list = _currentSeasonData.easyGoals;
			break;
		case GoalType.Medium :
			list = _currentSeasonData.mediumGoals;
			break;
		case GoalType.Hard :
			list = _currentSeasonData.hardGoals;
			break;
		case GoalType.None :
		default :
			break;
		}

		// Returns null for None or when goalIndex is not below the chosen list's count, e.g. index
		// 5 in a 5-item list.
		if(list != null && list.Count > goalIndex)
		{
			return list[goalIndex];
		}

		return null;
	}

	private IEnumerator EndSeasonSequence()
	{
		if(_currentSeasonData.endSeasonPlotPointSequenceData != null)
		{
			// The nested coroutine is yielded, so the ending plot point finishes before the boss
			// flow starts.
			yield return StartCoroutine( PlayEndSeasonPlotPoint(_currentSeasonData.endSeasonPlotPointSequenceData) );
		}
		yield return StartCoroutine( BossCrateAndPromoSequence() );
	}

	private IEnumerator PlayEndSeasonPlotPoint(PlotPointSequenceData plotPoint)
	{
		bool complete = false;
		// The completion callback flips a local flag that WaitUntil polls each frame, turning the
		// callback-based dialog into a coroutine step.
		PlotPointDialog.ShowOverlaySequence(plotPoint, null, delegate()
		{
			complete = true;
		});

		yield return new WaitUntil( delegate()
		{
			return complete;
		});
	}

	private IEnumerator BossCrateAndPromoSequence()
	{
		UserData.current.finaleBossState.InitializeBossFight();
		yield return StartCoroutine( BossFightSequence(_currentSeasonData.finaleBossData) );

		// Unused assets are released between the boss dialog and the crate dialog, and the crate
		// step starts only after the unload operation completes.
		yield return Resources.UnloadUnusedAssets();
		yield return StartCoroutine( BossFightCrateSequence(_currentSeasonData.finaleBossData) );

		// Holds the reset until no character reveal, character plot point, off-season dialog or
		// new-character presentation is active.
		yield return new WaitUntil(CanAdvanceToAscension);

		// The finished season's asset references are released and the screen is covered in black
		// before the user data is reset for ascension.
		_currentSeasonData.UnloadAllAssetReferences();
		ScreenManager.instance.ShowOverlay(Color.black);

		UserData.current.ResetOnAscension();

		if(_currentSeasonData != null)
		{
			// Cleared so only a seasonal promo activated by the following starter-pack check can
			// queue its trigger plot point.
			_newSeasonPromo = null;
			yield return StartCoroutine( TryShowStarterPackDialog() );

			yield return StartCoroutine( ShowNewSeasonDialog( _currentSeasonData) );

			if(_currentSeasonData.introPlotPointSequenceData != null)
			{
				// The overlay is kept active so the black screen stays up until the queued intro
				// plot point runs; the intro's assets are unloaded when it finishes.
				ScreenManager.instance.ShowOverlay(Color.black);
				ScreenManager.instance.keepOverlayActive = true;
				SequenceService.instance.QueueSequence( delegate(Action onSequenceEnd)
				{
					PlotPointDialog.ShowOverlaySequence(_currentSeasonData.introPlotPointSequenceData, null, delegate()
					{
						_currentSeasonData.UnloadIntroSequence();
						onSequenceEnd();
					});

				});

				// Queued after the intro, so SequenceService plays the promo plot point second;
				// this needs an initialized store and a promo with a trigger plot point.
				if(StoreService.instance.initialized && _newSeasonPromo != null && _newSeasonPromo.triggerPromoPlotPoint != null)
				{
					SequenceService.instance.QueueSequence( delegate(Action onSequenceEnd )
					{
						PlotPointDialog.ShowOverlaySequence(_newSeasonPromo.triggerPromoPlotPoint, null, delegate
						{
							_newSeasonPromo = null;
							onSequenceEnd();
						});
					});
				}
			}

		}
	}

	private IEnumerator BossFightSequence(FinaleBossData bossData)
	{
		bool complete = false;
		// The dialog is created asynchronously; the pending flag is cleared and the close handler
		// is attached only once the dialog exists, while the map HUD is hidden right away.
		ScreenManager.instance.ShowDialogAsync<FinaleBossFightDialog>("FinaleBossFightDialog", true, false, delegate(FinaleBossFightDialog bossFightDialog)
		{
			bossFightDialog.Setup(bossData);
            _bossFightPending = false;
			bossFightDialog.onClosed += delegate(DialogBase closedDialog)
			{
				complete = true;
			};
		});

		ScreenManager.instance.mapScreen.HideAllMapPanelHudElements(true, false);

		yield return new WaitUntil( delegate()
		{
			return complete;
		});
	}

	private IEnumerator BossFightCrateSequence(FinaleBossData bossData)
	{
		bool complete = false;
		ScreenManager.instance.ShowDialogAsync<FinaleCrateDialog>("FinaleCrateDialog", false, false, delegate(FinaleCrateDialog crateDialog)
		{
			// Bar index minus one, floored at zero, picks the reward bar: barIndex 3 gives
			// rewardBars[2], while barIndex 0 or 1 both give rewardBars[0].
			int clampedI = Mathf.Max(0, UserData.current.finaleBossState.barIndex - 1);
			List<CrateItemDataBase> crateItems = bossData.rewardBars[clampedI].rewardCrate.GetCrateContents();
			crateDialog.Show( crateItems, bossData.rewardBars[clampedI].rewardCrate, "Finale Boss Fight", string.Empty, false );
			crateDialog.onClosed += delegate(DialogBase closedDialog)
			{
				complete = true;
			};
			// Advanced only after the close handler is attached, so the completion flag is set
			// when the dialog closes.
			crateDialog.AdvanceSequence();
		});

		ScreenManager.instance.ShowOverlay(Color.black);

		yield return new WaitUntil( delegate()
		{
			return complete;
		});
	}

	public void StartDelayedPromoCheck()
	{
		StartCoroutine( DelayedShowStarterPack() );
	}

	private IEnumerator DelayedShowStarterPack()
	{
		// Polls each frame until the map screen is current and no character reveal or business
		// sparkle sequence is running, then starts the starter-pack check without waiting for it.
		while( !(ScreenManager.instance.currentScreenID == ScreenID.Map && !ScreenManager.instance.inCharacterRevealSequence && 
				!ScreenManager.instance.inBusinessSparkleSequence && !ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive()) )
		{
			yield return null;
		}

		StartCoroutine( TryShowStarterPackDialog() );
	}

	/// <summary>
	/// Picks a promo in priority order: the saved current promo if it is a starter pack, else the
	/// current season's starter pack, else a seasonal promo for the season with no business or goal
	/// trigger. The starter-pack paths show a dialog; the seasonal path only activates the promo
	/// and records it in _newSeasonPromo.
	/// </summary>
	private IEnumerator TryShowStarterPackDialog()
	{
		PromoData promoData = null;
		StarterPackPromoData starterPackData = null;
		SeasonalPromoData seasonalPromoData = null;

		bool showPromoDialog = false;

		PromoConfigurationData promoSettings = SoltaVex.Singleton<DataManager>.instance.promoConfigurationData;

		//Attempt to use promo activated from loaded values
		string currentPromoReferenceName = UserData.current.promoState.currentPromoReferenceName;
		if(!string.IsNullOrEmpty( currentPromoReferenceName ))
		{
			promoData = promoSettings.GetPromoData( currentPromoReferenceName );

			//If promo based on name is found, ensure it is a starter promo before triggering dialog
			if(promoData != null)
			{
				starterPackData = promoData as StarterPackPromoData;
				if(starterPackData != null)
				{
					showPromoDialog = true;
				}
			}			
		}

		//If the current promo was not activated, get a promo for the current season
		if(!showPromoDialog)
		{
			int seasonIndex = UserData.current.seasonIndex;

			promoData = promoSettings.GetPromoData<StarterPackPromoData>( delegate(StarterPackPromoData data) { return data.availableSeason == seasonIndex; } );
			if(promoData != null)
			{
				if(StoreService.instance.initialized)
				{
					PromoService.instance.ActivatePromo( promoData );
					showPromoDialog = true;
				}
				else
				{
					// With the store not yet initialized, activation is handed to ScreenManager's
					// delayed coroutine and showPromoDialog stays false, so no dialog is shown
					// here.
					StartCoroutine(ScreenManager.instance.delayedActivatePromoDialog(promoData));
					yield return null;
				}
			}
			else
			{
				promoData = promoSettings.GetPromoData<SeasonalPromoData>( delegate(SeasonalPromoData data) { return data.availableSeason == seasonIndex; } );
				if(promoData != null && StoreService.instance.initialized)
				{
					seasonalPromoData = promoData as SeasonalPromoData;
					if(seasonalPromoData != null && seasonalPromoData.businessBuildTrigger == null && seasonalPromoData.goalActivationTrigger == null)
					{
						PromoService.instance.ActivatePromo( promoData );
						_newSeasonPromo = seasonalPromoData;
					}
				}
			}
		}

		// The store check is repeated here because a saved starter promo reaches this point
		// without one.
		if(showPromoDialog && promoData != null && StoreService.instance.initialized)
		{
			bool complete = false;
			PromoDialog promoDialog = null;
			PromoService.instance.ShowPromoDialogAsync(delegate (PromoDialog dialog)
			{
				promoDialog = dialog;
				complete = true;
			});

			yield return new WaitUntil( delegate()
			{
				return complete;
			});

			// After the promo dialog closes, also waits for any crate dialog opened by a purchase.
			yield return StartCoroutine( WaitForStarterPackDialogClose(promoDialog) );

		}

		yield break;
	}

	/// <summary>
	/// Activates the season's seasonal promo only when an argument equals its configured trigger;
	/// both arguments default to null, and a null trigger never matches. Waits for the map to be
	/// idle before comparing.
	/// </summary>
	private IEnumerator TryActivateSeasonalPromo(BusinessData businessData = null, GoalTargetData goalTargetData = null)
	{
		PromoData promoData = null;
		SeasonalPromoData seasonalPromoData = null;

		PromoConfigurationData promoSettings = SoltaVex.Singleton<DataManager>.instance.promoConfigurationData;
		int seasonIndex = UserData.current.seasonIndex;
		bool targetBusinessBuilt = false;
		bool targetGoalActivated = false;

		promoData = promoSettings.GetPromoData<SeasonalPromoData>( delegate(SeasonalPromoData data) { return data.availableSeason == seasonIndex; } );
		if(promoData != null)
		{
			seasonalPromoData = promoData as SeasonalPromoData;
			if(seasonalPromoData != null)
			{
				while( !(ScreenManager.instance.currentScreenID == ScreenID.Map && !ScreenManager.instance.inCharacterRevealSequence && 
					!ScreenManager.instance.inBusinessSparkleSequence && !ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive()) )
				{
					yield return null;
				}

				if(seasonalPromoData.businessBuildTrigger != null && seasonalPromoData.businessBuildTrigger == businessData)
				{
					targetBusinessBuilt = true;
				}
				if(seasonalPromoData.goalActivationTrigger != null && seasonalPromoData.goalActivationTrigger == goalTargetData)
				{
					targetGoalActivated = true;
				}

				if(targetBusinessBuilt || targetGoalActivated)
				{
					PromoService.instance.ActivatePromo( promoData );
					if(seasonalPromoData.triggerPromoPlotPoint != null)
					{
						PlotPointDialog.ShowTriggerSeasonalPromoSequence( seasonalPromoData );
					}
				}
			}
		}

		yield break;
	}

	public void CheckForPromoAfterBusinessBuilt(BusinessData businessData)
	{
		// Null input is ignored, so the trigger check runs only for an actual business.
		if(businessData != null)
		{
			StartCoroutine( TryActivateSeasonalPromo(businessData) );
		}
	}
	public void CheckForPromoAfterGoalActivated(GoalTargetData goalTargetData)
	{
		// Null input is ignored, so the trigger check runs only for an actual goal target.
		if(goalTargetData != null)
		{
			StartCoroutine( TryActivateSeasonalPromo(null, goalTargetData) );
		}
	}

	private IEnumerator WaitForStarterPackDialogClose(PromoDialog dialog)
	{
		bool complete = false;
		ICrateDialog crateDialog = null;

		dialog.onClosed += delegate(DialogBase closedDialog)
		{
			complete = true;
		};
		// Records the crate dialog opened by a purchase, so it can be waited on after the promo
		// dialog closes.
		dialog.onPromoPurchased += delegate(ICrateDialog openCrateDialog)
		{
			crateDialog = openCrateDialog;
		};

		yield return new WaitUntil( delegate()
		{
			return complete;
		});

		if(crateDialog != null)
		{
			yield return StartCoroutine( WaitForStarterPackCrateDialog(crateDialog) );
		}

	}

	private IEnumerator WaitForStarterPackCrateDialog(ICrateDialog crateDialog)
	{
		bool complete = false;
		crateDialog.onClosed += delegate(DialogBase closedDialog)
		{
			complete = true;
		};

		yield return new WaitUntil( delegate()
		{
			return complete;
		});

		// After the crate closes, also waits for any character plot point, reveal and presentation
		// to finish.
		yield return new WaitUntil(NewCharacterRevealFinished);
	}

	private IEnumerator ShowNewSeasonDialog(SeasonData seasonData)
	{
		bool complete = false;
		ScreenManager.instance.ShowDialogAsync<NewSeasonDialog>("NewSeasonDialog", true, false, delegate(NewSeasonDialog dialog)
		{
			dialog.Show( seasonData );
			ScreenManager.instance.mapScreen.ShowMultiplierButton(true);
			dialog.onClosed += delegate(DialogBase closedDialog)
			{
				complete = true;
			};
		});

		// The black overlay stays behind the new-season dialog, and keepOverlayActive is reset
		// here; the intro branch afterwards sets it true again.
		ScreenManager.instance.ShowOverlay(Color.black);
		ScreenManager.instance.keepOverlayActive = false;

		yield return new WaitUntil( delegate()
		{
			return complete;
		});
	}

	private bool NewCharacterRevealFinished()
	{
		return !ScreenManager.instance.inCharacterPlotPoint && 
				!ScreenManager.instance.inCharacterRevealSequence && 
				!ScreenManager.instance.inNewCharacterPresentation;
	}

	/// <summary>
	/// Unlike NewCharacterRevealFinished, this also requires that no off-season dialog is showing.
	/// </summary>
	private bool CanAdvanceToAscension()
	{
		return !ScreenManager.instance.inCharacterRevealSequence && 
				!ScreenManager.instance.inCharacterPlotPoint && 
				!ScreenManager.instance.inOffSeasonDialog &&
				!ScreenManager.instance.inNewCharacterPresentation;
	}


}
