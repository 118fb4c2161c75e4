/*
 * Shows a container pointing to the store's timer crates while a free crate is ready and the map
 * screen is showing. Start waits for DataManager to finish initializing, then subscribes to screen
 * transitions and crate collection and checks the state at once. While a crate is still pending, a
 * TimerService trigger is registered to check again when the wait ends. A click opens the store
 * and scrolls to the timer crate list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex;
using UnityEngine;

public class TimerTrunkAttract : MonoBehaviour 
{
  [SerializeField] private GameObject _container;
  [SerializeField] private float _storeScrollDelay = 0.1f;

  private TimerService.TimerEventRequest _crateReadyTrigger;

  private IEnumerator Start()
  {
    yield return new WaitWhile(() => DataManager.instance == null || !DataManager.instance.isInitialized);

    ScreenManager.instance.onScreenTransitionFinished += OnScreenTransitionFinished;
    UserData.current.onFreeCrateCollected += OnFreeCrateCollected;

    TryActivate(ScreenManager.instance.currentScreenID);
  }

  private void OnDestroy() 
  {
    if (ScreenManager.instance != null) { ScreenManager.instance.onScreenTransitionFinished -= OnScreenTransitionFinished; }
    if (UserData.current != null) { UserData.current.onFreeCrateCollected -= OnFreeCrateCollected; }
  }
  
  public void OnButtonClicked() 
  {
    ScreenManager.instance.ShowScreen(ScreenID.Store);
    ScreenManager.instance.storeScreen.ScrollToTrunkList(_storeScrollDelay, CrateType.Timer);
  }

  private void TryActivate(ScreenID currentScreen)
  {
    // Every screen other than the map hides the container.
    if (currentScreen != ScreenID.Map) { Deactivate(); return; }

    DateTime lastCrateCollect = UserData.current.lastCrateCollectTime;
    if (lastCrateCollect == DateTime.MinValue) { Deactivate(); return; } //no crates have been collected yet
    
    TimeSpan timeToCrate = UserData.current.timeUntilFreeCrate;
    if (timeToCrate.TotalSeconds <= 0) { Activate(); return; }

    Deactivate();
    // A pending trigger already covers this wait, so transitions back to the map don't register
    // duplicates.
    if (_crateReadyTrigger != null) { return; }
    RegisterTrigger(timeToCrate);
  }

  private void Activate() 
  {
    _container.SetActive(true);
  }

  private void Deactivate() 
  {
    _container.SetActive(false);
  }

  private void OnFreeCrateCollected()
  {
    // Collecting restarts the countdown, so the container hides and a trigger is set for the new
    // wait.
    Deactivate();
    RegisterTrigger(UserData.current.timeUntilFreeCrate);
  }

  private void OnFreeCrateReady()
  {
    // Cleared before TryActivate so a new trigger can be registered if the crate still isn't
    // ready.
    _crateReadyTrigger = null;
    TryActivate(ScreenManager.instance.currentScreenID);
  }

  private void OnScreenTransitionFinished(ScreenID previousScreenID, ScreenID currentScreenID)
  {
     TryActivate(currentScreenID);   
  }

  private void RegisterTrigger(TimeSpan timeToCrate) 
  {
    DateTime now = TimerService.instance.now;
    // With 90 seconds left, the trigger's end time is now plus 90 seconds, and OnFreeCrateReady
    // runs then.
    _crateReadyTrigger = TimerService.instance.CreateTrigger(now, now.Add(timeToCrate), OnFreeCrateReady, false);
    _crateReadyTrigger.id = "TRUNK ATTRACT CRATE READY";
  }
}
