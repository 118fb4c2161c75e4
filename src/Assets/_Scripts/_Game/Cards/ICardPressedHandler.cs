using System;

/// <summary>
/// A card display that reports presses of its card with the item it shows.
/// </summary>
public interface ICardPressedHandler<T>
{
    void SetCardPressedListener(Action<T> onCardPressed);
    void HandleCardPressed();
}
