/// <summary>
/// Identifies a full screen shown by the ScreenManager.
/// The values are saved (UserData.lastScreenID, whose default 1 is the map).
/// </summary>
public enum ScreenID
{
    None = 0,
    Map = 1,
    Store = 2,
    Character = 3,
    BusinessUpgrade = 4,
    Swag = 5,
    Title = 6
}
