/*
 * Base class for UI screens. It tracks whether the screen accepts input and turns the Escape key
 * into back navigation. The enter and unobscure hooks set _canInteract, and the exit and obscure
 * hooks clear it; subclasses read it through canInteract. Entering also starts the game music
 * loop. On the Map screen with no dialog open, Escape opens an exit confirmation; on any other
 * screen it returns to Map.
 */
using SoltaVex;
using UnityEngine;

public abstract class ScreenBase : MonoBehaviour
{
    protected bool _canInteract;

    public bool canInteract { get { return _canInteract; } }

    public abstract void Initialize();

    public virtual void OnScreenEnter()
    {
        _canInteract = true;
        AudioController.instance.PlayBackgroundMusic(DataManager.instance.audioConfigurationData.gameMusicLoop.asset, 1f);
    }

    public virtual void OnScreenExit()
    {
        _canInteract = false;
    }

    public virtual void OnObscured()
    {
        _canInteract = false;
    }

    public virtual void OnUnobscured()
    {
        _canInteract = true;
    }

    //BACK BUTTON
    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ExitConfirmDialog exit = ScreenManager.instance.effectsContainer.GetComponentInChildren<ExitConfirmDialog>();
            CrateDialog crate = ScreenManager.instance.dialogContainer.GetComponentInChildren<CrateDialog>();
            // Escape is ignored while an exit confirmation or crate dialog exists, during the
            // intro sequence, or while a boss fight is pending.
            if (exit != null || crate != null || (BaseGameController.instance as GameController).introSequenceActive || SeasonService.instance.bossFightPending)
            {
                return;
            }

            if (ScreenManager.instance.currentScreenID == ScreenID.Map && ScreenManager.instance.dialogContainer.childCount == 0)
            {
                //Show Exit Screen
                ScreenManager.instance.ShowDialogAsync<ExitConfirmDialog>("ExitConfirmDialog", true, false, (dialog) =>
                {
                    dialog.Initialize();
                    ScreenManager.instance.SetParentEffectsContainer(dialog.gameObject);
                });
            }
            else if (ScreenManager.instance.currentScreenID != ScreenID.None && ScreenManager.instance.currentScreenID != ScreenID.Map
                        && ScreenManager.instance.dialogContainer.childCount == 0)
            {
                ScreenManager.instance.ShowScreen(ScreenID.Map);
            }
        }
    }
}
