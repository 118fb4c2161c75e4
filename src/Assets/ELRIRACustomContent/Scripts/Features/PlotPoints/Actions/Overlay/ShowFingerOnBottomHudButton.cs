/*
 * Places the floating finger on one of three bottom HUD buttons, chosen by _bottomHudButton. When
 * no dim screen is active, the finger is parented to HudManager's button. When one is active,
 * DimScreen is asked for the original button of the matching screen instead. The finger is set up
 * only if a parent was found.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Bottom Hud Button")]
    public class ShowFingerOnBottomHudButton : PlotPointAction
    {
        [Header("Finger State")] [SerializeField]
        private FloatingFingerState _fingerState;

        [Header("x")] [SerializeField] private float _x = 0f;

        [Header("y")] [SerializeField] private float _y = 0f;

        [Header("Flip")] [SerializeField] private bool _flip = false;

        [Header("Button")] [SerializeField] private BottomHudButtons _bottomHudButton;

        /// <summary>
        /// Set by the switch below. It stays null on a first run where _bottomHudButton matches
        /// none of the three cases, and then no finger is shown.
        /// </summary>
        private Transform _parentContainer;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            switch (_bottomHudButton)
            {
                case BottomHudButtons.BusinessUpgradeScreenButton:

                    // With no dim screen, the live HUD button is used directly. With one, the
                    // button comes from DimScreen's GetOriginalBottomHudButtonPrefab, keyed by the
                    // matching screen ID.
                    if (PlotPointDialog.dimScreen == null)
                    {
                        _parentContainer = HudManager.instance.businessUpgradeScreenButtonPrefab.transform;
                    }
                    else
                    {
                        var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        _parentContainer =
                            dimScreenScript.GetOriginalBottomHudButtonPrefab(ScreenID.BusinessUpgrade).transform;
                    }

                    break;
                case BottomHudButtons.CharacterUpgradeScreenButton:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        _parentContainer = HudManager.instance.characterUpgradeScreenButtonPrefab.transform;
                    }
                    else
                    {
                        var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        _parentContainer =
                            dimScreenScript.GetOriginalBottomHudButtonPrefab(ScreenID.Character).transform;
                    }

                    break;
                case BottomHudButtons.StoreScreenButton:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        _parentContainer = HudManager.instance.storeScreenButtonPrefab.transform;
                    }
                    else
                    {
                        var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        _parentContainer = dimScreenScript.GetOriginalBottomHudButtonPrefab(ScreenID.Store).transform;
                    }

                    break;
            }

            // Unity's bool conversion of a Transform is false for null and for a destroyed object,
            // so either case skips the setup.
            if (_parentContainer)
            {
                var floatingFinger = FloatingFinger.GetOrCreateFloatingFinger();
                floatingFinger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            yield break;
        }
    }
}
