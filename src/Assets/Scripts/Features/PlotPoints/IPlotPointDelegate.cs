using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Actions;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints
{
    /// <summary>
    /// The running plot point, as its actions see it. A <see cref="PlotPointSequenceData"/> is run action by action
    /// (<see cref="PlotPointAction.Perform"/>), and each action asks the delegate to change the scene, show dialogue
    /// and wait for the player. <see cref="PlotPointDialog"/> is the delegate of the game.
    /// </summary>
    public interface IPlotPointDelegate
    {
        /// <summary>
        /// The sequence being run.
        /// </summary>
        PlotPointSequenceData data { get; }

        /// <summary>
        /// True while the scene setup delays the player's input (the continue button stays hidden).
        /// </summary>
        bool inputIsDelayed { get; }

        /// <summary>
        /// When set, taps pass through the plot point to the screen below it (overlay actions that wait for the
        /// player to press a real button).
        /// </summary>
        bool ignoreTaps { get; set; }

        /// <summary>
        /// Whether the plot point's own tap area takes the player's taps.
        /// </summary>
        bool handlePlayerTap { get; set; }

        void SetTemplate(GameObject templatePrefab);

        void SetUpSlot(string slotName, string characterName, GameObject prefab, bool flip);

        void SetDialogueText(string characterName, string text, Dialogue.OffscreenBubbleType offscreenBubbleType);

        void ShowCharacterBubble(string characterName, bool show, Dialogue.OffscreenBubbleType offscreenBubbleType);

        void SetContinueButtonActive(bool state);

        GameObject LookupCharacterRoot(string characterName);

        GameObject LookupTemplateRoot();

        IEnumerator TransitionShot(string shot, ShotTransition transition, float time, AnimationCurve customCurve = null);

        /// <summary>
        /// Runs until the player taps to continue.
        /// </summary>
        IEnumerator WaitForInput();
    }
}
