/*
 * Places the floating finger on a business's item on the map screen and scrolls the map to that
 * item. When no business is set or its item is not found, the finger goes on HudManager's effects
 * container instead. The (_x, _y) offset, state and flip are passed to Setup either way.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Business On MapScreen Or World Position")]
    public class ShowFingerOnBusiness : PlotPointAction
    {
        [SerializeField] private FloatingFingerState _fingerState;
        [SerializeField] private float _x = 0f;
        [SerializeField] private float _y = 0f;
        [SerializeField] private bool _flip = false;
        [SerializeField] [WeakReference] private AssetReferenceBusinessData _targetBusinessDataAssetReference;
        private Transform _parentContainer;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {

            if (_targetBusinessDataAssetReference.asset != null)
            {
                var mapPanelItem = ScreenManager.instance.mapScreen.GetMapPanelItem(_targetBusinessDataAssetReference.asset);
                if (null != mapPanelItem)
                {
                    ScreenManager.instance.mapScreen.ScrollToFrame(mapPanelItem.gameObject);
                    _parentContainer = mapPanelItem.transform;
                }
            }
            var floatingFinger = FloatingFinger.GetOrCreateFloatingFinger();
            // A plain null check picks the parent, so the finger is still shown when there is no
            // business item to attach it to.
            floatingFinger.Setup(_parentContainer == null ? HudManager.instance.effectsContainer : _parentContainer, new Vector2(_x, _y), _fingerState, _flip);

            yield break;
        }
    }
}
