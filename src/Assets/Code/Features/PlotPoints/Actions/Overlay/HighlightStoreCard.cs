/*
 * Coroutine that waits until the store screen is current, then finds one store card and holds the
 * plot point until any button on that card is clicked. Without a dim overlay it looks the card up
 * on the store screen and scrolls to it. With an overlay it asks the overlay's DimScreen for the
 * original card instead. Afterwards it detaches its listeners, removes the dim and destroys the
 * floating finger.
 */
using System;
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.RalleTo.Features.Screens.ScreenInteractions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SoltaVex.Core;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Store Card")]
    public class HighlightStoreCard : PlotPointAction
    {
        /// <summary>
        /// The card type chooses the lookup below; Trunks uses the crate asset, while Liquor,
        /// HashCoins and TimeSkip use _index.
        /// </summary>
        [Header("StoreCardType")]
        [SerializeField] private StoreCardType _storeCardType;

        [WeakReference, SerializeField]
        private AssetReferenceCrateData _crateDataAssetReference;
        
        [SerializeField, Header("Index")] private int _index;
        /// <summary>
        /// Reset at the start of every Perform so a card from an earlier run is never reused.
        /// </summary>
        private GameObject _card;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // wait until store screen speaking to us
            while (ScreenManager.instance.currentScreenID != ScreenID.Store)
            {
                yield return null;
            }
            
            Button[] buttons = null;
            bool complete = false;
            _card = null;
            BusinessUpgradePanelItem businessPanelItem = null;
            // Attached to every button on the card, so the first click clears ignoreTaps and ends
            // the wait loop.
            UnityAction StopGlow = delegate
            {
                plotPoint.ignoreTaps = false;
                complete = true;
            };
            if (PlotPointDialog.dimScreen == null)
            {
                switch (_storeCardType)
                {
                    case StoreCardType.Trunks:
                        // If the crate asset is null, _card stays null and the action completes at
                        // once without waiting.
                        if (_crateDataAssetReference.asset != null)
                        {
                            _card = ScreenManager.instance.storeScreen.GetTrunkCard(_crateDataAssetReference.asset).gameObject;
                            yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
                        }
                        break;
                    case StoreCardType.Liquor:
                        _card = ScreenManager.instance.storeScreen.GetLiquorCard(_index).gameObject;
                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
                        break;
                    case StoreCardType.HashCoins:
                        _card = ScreenManager.instance.storeScreen.GetHashCoinsCard(_index).gameObject;
                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
                        break;
                    case StoreCardType.TimeSkip:
                        _card = ScreenManager.instance.storeScreen.GetTimeSkipCard(_index).gameObject;
                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
                        break;
                }
            }
            else
            {
                DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                // DimScreen receives all three selectors whatever the type, and picks the card
                // from them.
                _card = (dimScreenScript.GetOriginalStoreCard(_storeCardType, 
                    _crateDataAssetReference.asset, _index));
            }

            if (_card != null)
            {
                buttons = _card.GetComponentsInChildren<Button>();
                // Plot-point taps are blocked only when a card exists, so only a card click can
                // advance; StopGlow restores them.
                plotPoint.ignoreTaps = true;
                foreach(Button b in buttons)
                {
                    if (b != null)
                    {
                        b.onClick.AddListener(StopGlow);
                    }
                }
            }
            else
            {
                // With no card to click, the wait loop is skipped so the plot point does not hang.
                complete = true;
            }
                
            while (!complete)
            {
                yield return null;
            }
            if (buttons != null)
            {
                foreach(Button b in buttons)
                {
                    if (b != null)
                    {
                        // Removing the listener stops later clicks on the card from running
                        // StopGlow again.
                        b.onClick.RemoveListener(StopGlow);
                    }
                }
            }
            // Cleanup runs whether or not a card was found.
            if (PlotPointDialog.dimScreen != null)
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                dimScreen.removeDim();
            }
            if (PlotPointDialog.floatingFinger != null)
            {
                GameObject.Destroy(PlotPointDialog.floatingFinger);
                // Clearing the static field lets later null checks see that no finger remains.
                PlotPointDialog.floatingFinger = null;
            }
        }
    }
}
