using System;

/// <summary>
/// An upgrade card offered in the store.
/// </summary>
public interface IStoreCardDisplay : ICardDisplay
{
    void SetCardPressedListener(Action<IUpgradeable> onCardPressed);
}
