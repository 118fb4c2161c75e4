/*
 * Abstract dialog base for promos: subclasses set themselves up from PromoData and handle Unity
 * IAP purchase success and failure.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public abstract class PromoDialog : DialogBase
{
    /// <summary>
    /// Receives the crate dialog shown after a purchase; stays null unless a listener is assigned.
    /// </summary>
    public Action<ICrateDialog> onPromoPurchased = null;

    public abstract void Setup(PromoData promoData);

    protected abstract void OnPurchaseComplete(Product product);
    protected abstract void OnPurchaseFailed(Product product, string error, PurchaseFailureReason reason);

    /// <summary>
    /// Asks PromoService to show the crate dialog; when its callback runs, listeners are notified
    /// first, and only then does this dialog close.
    /// </summary>
    protected virtual void ShowCrateDialog(PromoData promoData, string sourceForMentor, string subsourceForMentor, string itemTypeForMentor, string itemNameForMentor)
    {
        PromoService.instance.ShowCrateDialogAsync(sourceForMentor, subsourceForMentor, itemTypeForMentor, itemNameForMentor,
            crateDialog =>
            {
                onPromoPurchased?.Invoke(crateDialog);
                Close();
            });
    }
}
