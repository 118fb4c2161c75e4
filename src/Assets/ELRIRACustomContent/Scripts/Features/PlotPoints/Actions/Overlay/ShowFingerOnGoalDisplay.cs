/*
 * Places the floating finger on the claim button of the map goal display linked to
 * _goalTargetDataAssetReference. Without a dim screen, it uses that goal display's claimButton;
 * with one, it uses the button object DimScreen returns for the same goal target. Nothing here
 * waits a frame, so the goal display must already exist when the step runs.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Goal Display")]
    public class ShowFingerOnGoalDisplay : PlotPointAction
    {
        [Header("Finger State")] [SerializeField]
        private FloatingFingerState _fingerState;

        [Header("x")] [SerializeField] private float _x = 0f;

        [Header("y")] [SerializeField] private float _y = 0f;

        [Header("Flip")] [SerializeField] private bool _flip = false;

        [WeakReference] [SerializeField] private AssetReferenceGoalTargetData _goalTargetDataAssetReference;

        private Transform _parentContainer;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonPrefab = null;
            Button button = null;
            var mapScreenScript = ScreenManager.instance.mapScreen;
            var goalDisplayScript = mapScreenScript.goalDisplay;
            // Looked up before the branch, so the goal display is fetched even when the dim-screen
            // path does not use it.
            var goalDisplay = goalDisplayScript.GetGoalDisplayFromData(_goalTargetDataAssetReference.asset);

            if (PlotPointDialog.dimScreen == null)
            {
                button = goalDisplay.claimButton.GetComponent<Button>();
                _parentContainer = button.transform;
            }
            else
            {
                var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                buttonPrefab =
                    dimScreenScript.GetOriginalGoalTargetButtonPrefab(_goalTargetDataAssetReference.asset);
                // The string overload of GetComponent returns a Component, so the as cast gives
                // null if no Button is found.
                button = buttonPrefab.GetComponent("Button") as Button;
                _parentContainer = buttonPrefab.transform;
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
