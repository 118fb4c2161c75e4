using SoltaVex.ThirdParty.uPromise;
using UnityEngine;

/// <summary>
/// This is the base class for all dialogs.  Dialogs that should be shown with <see cref="ScreenManager.ShowDialogAsync"/> should
/// Inherit from this class.
/// </summary>
public class DialogBase : MonoBehaviour, IDialog
{
    /// <summary>
    /// Event that is raised when this dialog is closed
    /// </summary>
    public event System.Action<DialogBase> onClosed;

    /// <summary>
    /// Called when the close button on this dialog is pressed.
    /// </summary>
    public virtual void HandleCloseButtonPress()
    {
        this.Close();
    }

    /// <summary>
    ///  Closes this dialog.
    /// </summary>
    public void Close()
    {
        if (DataManager.instance.isInitialized)
        {
            AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.closeMenu.asset);
        }
        
        this.OnClosed(this);
    }

    /// <summary>
    /// Called when this dialog has been closed. Fires the onClosed event.
    /// </summary>
    /// <param name="dialog">The dialog being closed</param>
    protected virtual void OnClosed(DialogBase dialog)
    {
        this.onClosed?.Invoke(dialog);
    }

    /// <summary>
    /// Handle the menu back button being pressed event
    /// </summary>
    protected virtual void HandleBackButtonPressed()
    {
        DimScreen dimScreen = ScreenManager.instance.effectsContainer.GetComponentInChildren<DimScreen>();
        
        if (dimScreen != null)
        {
            return;
        }

        this.HandleCloseButtonPress();
    }

    /// <summary>
    /// Wait for this popup to close
    /// </summary>
    /// <returns>The promise with for the popup close</returns>
    public Promise WaitForClosePromise()
    {
        return PromiseExtensions.FromEvent<System.Action<DialogBase>>
        (   
            h => dlg => h(),
            h => this.onClosed += h,
            h => this.onClosed -= h
        );
    }

    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) == true)
        {
            this.HandleBackButtonPressed();
        }
    }
}
