/*
 * Places the floating finger on one business's panel item on the business upgrade screen. Perform
 * waits each frame until that screen is current. With no dim screen, it takes the panel item from
 * the screen itself; with one, it uses DimScreen's original-item lookup. It sets up the finger if
 * a parent was found.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Business Card")]
    public class ShowFingerOnBusinessCard : PlotPointAction
    {
        [Header("Finger State")] [SerializeField]
        private FloatingFingerState _fingerState;

        [Header("x")] [SerializeField] private float _x = 0f;

        [Header("y")] [SerializeField] private float _y = 0f;

        [Header("Flip")] [SerializeField] private bool _flip = false;

        /// <summary>
        /// Must resolve to a business that has a panel item on the upgrade screen, because the
        /// transform of the found item is read straight away.
        /// </summary>
        [WeakReference] [SerializeField] private AssetReferenceBusinessData _businessDataAssetreference;

        private Transform _parentContainer;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            while (ScreenManager.instance.currentScreenID != ScreenID.BusinessUpgrade)
            {
                yield return null;
            }

            if (PlotPointDialog.dimScreen == null)
            {
                _parentContainer = ScreenManager.instance.businessUpgradeScreen.GetBusinessPanelItemFromBusinessData(_businessDataAssetreference.asset).transform;
            }
            else
            {
                var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                _parentContainer = dimScreenScript.GetOriginalBusinessPanelItem(_businessDataAssetreference.asset).transform;
            }

            if (_parentContainer)
            {
                var floatingFinger = FloatingFinger.GetOrCreateFloatingFinger();
                floatingFinger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            yield break;
        }
    }
}
