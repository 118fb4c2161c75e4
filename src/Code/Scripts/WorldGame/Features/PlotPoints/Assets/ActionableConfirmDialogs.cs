/// <summary>
/// The purchase dialogs whose confirm button a plot point overlay can dim or highlight.
/// </summary>
public enum ActionableConfirmDialogs
{
    UpgradeBusinessAutomation
}
