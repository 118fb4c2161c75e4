using UnityEngine;

/// <summary>
/// A card shown in a list, a dialog or a trade.
/// </summary>
public interface ICardDisplay
{
    GameObject gameObject { get; }
    Transform transform { get; }

    void Setup(ICardDisplayData cardDisplayData);
    void Cleanup();
    void Refresh();
    void OnScreenEnter();
    void SetAffordableNotificationState(bool state);
    void SetNewNotificationState(bool state);
}
