/// <summary>
/// The screens whose close button a plot point overlay can dim or highlight.
/// </summary>
public enum ActionableCloseButtonScreens
{
    BusinessUpgradeScreen,
    StoreScreen,
    CharacterScreen
}
