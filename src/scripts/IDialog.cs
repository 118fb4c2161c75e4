using System;

/// <summary>
/// A dialog shown by the ScreenManager.
/// </summary>
public interface IDialog
{
    /// <summary>
    /// Raised when the dialog is closed.
    /// </summary>
    event Action<DialogBase> onClosed;
}
