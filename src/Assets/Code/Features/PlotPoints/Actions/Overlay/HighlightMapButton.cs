/*
 * Highlights one of four buttons tied to a business on the map and waits for the player to press
 * it. The serialized map button choice picks which button of the business's map panel is used,
 * either from the live panel or, when a dim screen is active, from the dim screen's lookup for the
 * same business data. The button gets a glowing trigger and plot point taps are ignored; the click
 * listener sets the normal trigger, restores taps and ends the wait. Then the listener is removed,
 * the dim screen cleared and the floating finger destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.RalleTo.Features.Screens.ScreenInteractions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Serialization;
using SoltaVex.Core;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Map Button")]
    public class HighlightMapButton : PlotPointAction
    {
        /// <summary>
        /// Business whose map panel supplies the button; its asset is read in every case of the
        /// switch.
        /// </summary>
        [WeakReference, SerializeField, FormerlySerializedAs("_targetBusinessDataAssetreference")]  private AssetReferenceBusinessData 
            _targetBusinessDataAssetReference;
        /// <summary>
        /// Selects the case in the switch below; a value not handled there leaves the button null.
        /// </summary>
        [SerializeField] private MapButtons _mapButton;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonPrefab = null;
            Button button = null;
            Animator animator = null;
            bool complete = false;
            // Created before the switch, but it reads the captured animator variable only when it
            // runs, so it sees the animator assigned after the switch.
            UnityAction StopGlow = delegate
            {
                animator.SetTrigger("Normal");
                plotPoint.ignoreTaps = false;
                complete = true;
            };
            // Each case repeats the same split: the live map panel when no dim screen is shown,
            // otherwise the button the dim screen returns for this business.
            switch (_mapButton)
            {
                case MapButtons.AddCustomerButton:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        MapPanelItem mapPanelItem =
                            ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
                        button = mapPanelItem.upgradeButton;
                    }
                    else
                    {
                        DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = (dimScreenScript.GetOriginalMapPanelUpgradeButtonPrefab(
                            _targetBusinessDataAssetReference.asset));
                        button = buttonPrefab.GetComponent("Button") as Button;
                    }
                    break;
                case MapButtons.BuyBusinessButton:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        MapPanelItem mapPanelItem =
                            ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
                        button = mapPanelItem.buyButton;
                    }
                    else
                    {
                        DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = (dimScreenScript.GetOriginalMapPanelBuyButtonPrefab(
                            _targetBusinessDataAssetReference.asset));
                        button = buttonPrefab.GetComponent("Button") as Button;
                    }
                    break;
                case MapButtons.AutomateBusinessButton:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        MapPanelItem mapPanelItem =
                            ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
                        button = mapPanelItem.autoCollectBuyButton;
                    }
                    else
                    {
                        DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = (dimScreenScript.GetOriginalMapPanelAutomateButtonPrefab(
                            _targetBusinessDataAssetReference.asset));
                        button = buttonPrefab.GetComponent("Button") as Button;
                    }
                    break;
                case MapButtons.CollectBubble:
                    if (PlotPointDialog.dimScreen == null)
                    {
                        MapPanelItem mapPanelItem =
                            ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
                        // The collect bubble is reached through its object's Button component,
                        // while the other cases read Button fields directly.
                        button = mapPanelItem.collectButton.GetComponent<Button>();
                    }
                    else
                    {
                        DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = (dimScreenScript.GetOriginalMapPanelCollectBubble(
                            _targetBusinessDataAssetReference.asset));
                        button = buttonPrefab.GetComponent("Button") as Button;
                    }
                    // Only the collect bubble is registered with the map screen as a plot point
                    // button, on both the live and dim screen paths.
                    ScreenManager.instance.mapScreen.AddPlotPointButton(button.gameObject);
                    break;
            }
            // Looked up by type name; the same animator is reset to normal by the click listener.
            animator = (button.GetComponent("Animator") as Animator);
            animator.SetTrigger("Glowing");
            plotPoint.ignoreTaps = true;
            button.onClick.AddListener(StopGlow);
                
            while (!complete)
            {
                yield return null;
            }
            if (button != null)
            {
                button.onClick.RemoveListener(StopGlow);
            }
            // Cleanup runs in order: listener first, then the dim screen, then the floating
            // finger, whose static reference is nulled so later steps find no finger.
            if (PlotPointDialog.dimScreen != null)
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                dimScreen.removeDim();
            }
            if (PlotPointDialog.floatingFinger != null)
            {
                GameObject.Destroy(PlotPointDialog.floatingFinger);
                PlotPointDialog.floatingFinger = null;
            }
        }
    }
}
