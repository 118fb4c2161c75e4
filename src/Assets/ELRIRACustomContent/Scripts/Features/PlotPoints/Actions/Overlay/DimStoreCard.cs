/*
 * Scrolls the store screen to one card and dims the screen around it. Perform waits until the
 * store is the current screen, then picks the card by _storeCardType: a crate asset for trunks,
 * _index for the other kinds. It yields while the store scrolls to that card, then dims the card
 * only if one was found and the store is still showing.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.UnityExtensions;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Dim/Dim Store Card")]
    public class DimStoreCard : PlotPointAction
    {
        [Header("StoreCardType")] [SerializeField]
        private StoreCardType _storeCardType;

        /// <summary>
        /// Used only for the Trunks type; when its asset is null, no trunk card is looked up.
        /// </summary>
        [WeakReference] [SerializeField] private AssetReferenceCrateData _crateDataAssetReference;

        /// <summary>
        /// Position of the card among the liquor, coin or time-skip cards; trunks ignore it.
        /// </summary>
        [Header("Index")] [SerializeField] private int _index = 0;

        private GameObject _card;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            while (ScreenManager.instance.currentScreenID != ScreenID.Store)
            {
                yield return null;
            }

            switch (_storeCardType)
            {
                case StoreCardType.Trunks:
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
                default:
                    break;
            }

            // The current screen is checked again because the scroll takes frames, and the screen
            // may change during them.
            if (_card != null && ScreenManager.instance.currentScreenID == ScreenID.Store)
            {
                var dimScreenScript = DimScreen.GetOrCreateDimScreen();
                yield return dimScreenScript.createDuplicateAndSetDim(_card.gameObject);
            }
        }
    }
}
