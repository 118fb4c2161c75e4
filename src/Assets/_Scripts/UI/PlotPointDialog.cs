/*
 * Shows a plot point sequence as a dialog and runs its actions one by one in a coroutine, acting
 * as the delegate those actions call back into. Static Show methods record the sequence, open the
 * dialog through ScreenManager and call Run. Run's coroutine blocks saving, steps each action's
 * enumerator, then resets the dialog, restores saving and invokes the completion callback. Actions
 * build the scene with SetTemplate and SetUpSlot, which map character names to template slots;
 * they then speak, move between shots and wait for taps. Static counters track running plot points
 * and scene setups across every open instance.
 */
using UnityEngine;
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.RalleTo.Features.PlotPoints.Actions;
using static SoltaVex.RalleTo.Features.PlotPoints.Actions.Dialogue;
using System;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class PlotPointDialog : DialogBase, IPlotPointDelegate
{
    public static GameObject floatingFinger;
    public static GameObject dimScreen;

    /// <summary>
    /// Set by every static Show method before the dialog loads. SetTemplate reads it to decide
    /// whether foreground objects are enabled.
    /// </summary>
    private static PlotPointSequenceData _lastPlotPointSequence = null;

    public static PlotPointSequenceData lastPlotPointSequence
    {
        get { return _lastPlotPointSequence; }
    }

    public static void ShowWithPlotPointAndReward(PlotPointInfo plotPointInfo, Action onComplete = null)
    {
        PlotPointSequenceData sequenceData = plotPointInfo.plotPointUnlockAction.plotPointData;
        _lastPlotPointSequence = sequenceData;

        ScreenManager.instance.ShowDialogAsync<PlotPointDialog>("PlotPointDialog", true, true, dialog =>
        {
            // The reward is performed only after the sequence ends and the player taps past the
            // result text. RunPlotPoint resets the dialog before calling back, so the result
            // display is switched on after Reset has hidden it.
            dialog.Run(sequenceData, () =>
            {
                dialog.ShowPlotPointResult(plotPointInfo.plotPointUnlockAction.reward.ToString(), () =>
                {
                    plotPointInfo.plotPointUnlockAction.reward.Perform();
                    dialog.Close();
                    if (onComplete != null)
                        onComplete();
                });
            });
        });
    }

    public static void ShowCharacterUnlockIntroSequence(CharacterData character, Action onComplete = null)
    {
        _lastPlotPointSequence = character.unlockCharacterPlotPoint;

        // The character, business and promo intros open without an overlay and not full screen,
        // and they close as soon as the sequence ends.
        ScreenManager.instance.ShowDialogAsync<PlotPointDialog>("PlotPointDialog", false, false, dialog =>
        {
            dialog.Run(character.unlockCharacterPlotPoint, () =>
            {
                dialog.Close();
                if (onComplete != null)
                    onComplete();
            });
        });
    }

    public static void ShowBusinessUnlockIntroSequence(BusinessData businessData, Action onComplete = null)
    {
        _lastPlotPointSequence = businessData.unlockBusinessPlotPoint;

        ScreenManager.instance.ShowDialogAsync<PlotPointDialog>("PlotPointDialog", false, false, dialog =>
        {
            dialog.Run(businessData.unlockBusinessPlotPoint, () =>
            {
                dialog.Close();
                if (onComplete != null)
                    onComplete();
            });
        });
    }

    public static void ShowTriggerSeasonalPromoSequence(SeasonalPromoData promoData, Action onComplete = null)
    {
        _lastPlotPointSequence = promoData.triggerPromoPlotPoint;

        ScreenManager.instance.ShowDialogAsync<PlotPointDialog>("PlotPointDialog", false, false, dialog =>
        {
            dialog.Run(promoData.triggerPromoPlotPoint, () =>
            {
                dialog.Close();
                if (onComplete != null)
                    onComplete();
            });
        });
    }

    /// <summary>
    /// onLoaded fires after Run has started the coroutine, so by then the sequence has already run
    /// up to its first yield. With loadAsync false, the dialog is created synchronously and all of
    /// this happens before the method returns.
    /// </summary>
    public static void ShowPlotPointSequence(PlotPointSequenceData plotPointSequence, Action onLoaded = null, Action onComplete = null, bool showOverlay = true,
                                                bool isFullScreen = true, bool loadAsync = true)
    {
        _lastPlotPointSequence = plotPointSequence;

        if (loadAsync)
        {
            ScreenManager.instance.ShowDialogAsync<PlotPointDialog>("PlotPointDialog", showOverlay, isFullScreen, dialog =>
            {
                dialog.Run(plotPointSequence, () =>
                {
                    dialog.Close();
                    if (onComplete != null)
                        onComplete();
                });
                if (onLoaded != null)
                    onLoaded();
            });
        }
        else
        {
            PlotPointDialog dialog = ScreenManager.instance.ShowDialogSync<PlotPointDialog>("PlotPointDialog", showOverlay, isFullScreen);
            dialog.Run(plotPointSequence, () =>
            {
                dialog.Close();
                if (onComplete != null)
                    onComplete();
            }); 
            if (onLoaded != null)
                onLoaded();
        }
    }

    /// <summary>
    /// Behaves like ShowPlotPointSequence with no overlay and not full screen, and it passes true
    /// as Run's isOverlay argument.
    /// </summary>
    public static void ShowOverlaySequence(PlotPointSequenceData plotPointSequence, Action onLoaded = null, Action onComplete = null, bool loadAsync = true)
    {
        _lastPlotPointSequence = plotPointSequence;

        if (loadAsync)
        {
            ScreenManager.instance.ShowDialogAsync<PlotPointDialog>("PlotPointDialog", false, false, dialog =>
            {
                dialog.Run(plotPointSequence, () =>
                {
                    dialog.Close();
                    if (onComplete != null)
                        onComplete();
                }, true);
                if (onLoaded != null)
                    onLoaded();
            });
        }
        else
        {
            PlotPointDialog dialog = ScreenManager.instance.ShowDialogSync<PlotPointDialog>("PlotPointDialog", false, false);
            dialog.Run(plotPointSequence, () =>
            {
                dialog.Close();
                if (onComplete != null)
                    onComplete();
            }, true);
            if (onLoaded != null)
                onLoaded();
        }
    }

    /// <summary>
    /// Run fills this with six voice clips, and SetDialogueText picks one at random for each line
    /// of text, so text cannot be set before Run.
    /// </summary>
    private List<AudioClip> _voiceBloops;

    [SerializeField] private GameObject _resultDisplay;
    [SerializeField] private TextMeshProUGUI _resultText;

    [SerializeField] private CanvasGroup _dialogGroup;
    [SerializeField] private Graphic _tapArea;

    private PlotPointTemplate _templateInstance;
    [SerializeField] private Transform _templateHolder;

    [SerializeField] private GameObject _continueButton;

    private PlotPointSequenceData _data;
    public PlotPointSequenceData data { get { return _data; } }
    /// <summary>
    /// Maps a character name to the template slot it occupies. SetUpSlot fills it, and the bubble,
    /// text and lookup methods read it.
    /// </summary>
    private Dictionary<string, string> _slotsCharacterAliases = new Dictionary<string, string>();

    /// <summary>
    /// Static sum of scene setups across all open dialogs. Each dialog adds its own setups as
    /// RunPlotPoint meets them and subtracts its _sceneSetupCount in OnClosed.
    /// </summary>
    private static int _totalActiveSceneSetups = 0;
    private int _sceneSetupCount = 0;

    /// <summary>
    /// True while DelayInput is running; HandlePlayerTap ignores taps during that time.
    /// </summary>
    private bool _inputIsDelayed = false;
    private bool _waitingForInput;
    private Coroutine _runningCoroutine;
    private bool _plotPointRunning;
    /// <summary>
    /// The blockSaving value captured when a run starts, which EndPlotPoint restores.
    /// </summary>
    private bool _origSaveSetting;

    public bool inputIsDelayed { get { return _inputIsDelayed; } }

    public void OnEnable()
    {
        Reset();
    }

    /// <summary>
    /// Removes this dialog's scene setups from the shared total and ends any run still in progress.
    /// Closing mid-sequence therefore still restores saving and lowers the active count.
    /// </summary>
    protected override void OnClosed(DialogBase dialog)
    {
        base.OnClosed(dialog);
        _totalActiveSceneSetups -= _sceneSetupCount;
        EndPlotPoint();
    }

    public bool ignoreTaps
    {
        // Reports taps as ignored only when the group is neither interactable nor blocking
        // raycasts; the setter always changes both together.
        get { return !(_dialogGroup.interactable || _dialogGroup.blocksRaycasts); }
        set
        {
            _dialogGroup.interactable = !value;
            _dialogGroup.blocksRaycasts = !value;
        }
    }

    public bool handlePlayerTap
    {
        get { return _tapArea.raycastTarget; }
        set { _tapArea.raycastTarget = value; }
    }

    /// <summary>
    /// Replaces the current template with a fresh instance of the prefab, placed under the template
    /// holder without keeping its world position. The old instance's reference is cleared before it
    /// is destroyed.
    /// </summary>
    public void SetTemplate(GameObject templatePrefab)
    {
        if (_templateInstance != null)
        {
            GameObject detroying = _templateInstance.gameObject;
            _templateInstance = null;
            GameObject.Destroy(detroying);
        }

        GameObject templateGO = GameObject.Instantiate(templatePrefab);
        templateGO.transform.SetParent(_templateHolder, false);

        _templateInstance = templateGO.GetComponent<PlotPointTemplate>();
        _templateInstance.Initialize();
        _templateInstance.EnableFGObjects(_lastPlotPointSequence.useForegroundObjects);

        // RunPlotPoint raises the shared counter for each SceneSetup it meets, so later setups in
        // the same run find a count above 1 and skip the delay.
        if (_totalActiveSceneSetups == 1)
        {
            //This is the first scene setup of this specific Plot Point. The setup needs our input delay time
            float delay = DataManager.instance.coreConfigurationData.sceneSetupInputDelay;
            StartCoroutine(DelayInput(delay));
        }
    }

    /// <summary>
    /// Hides the continue button and blocks taps for the given time. With a delay of zero or less
    /// there is no wait, and the flag and button are restored in the same call.
    /// </summary>
    private IEnumerator DelayInput(float delay)
    {
        _inputIsDelayed = true;
        _templateInstance.SetContinueButtonActive(false);

        if (delay > 0)
            yield return new WaitForSeconds(delay);

        _templateInstance.SetContinueButtonActive(true);
        _inputIsDelayed = false;
    }

    /// <summary>
    /// Puts a fresh instance of the prefab into the named slot, replacing whatever was there, or
    /// hides the slot when the prefab is null. It then records which slot the character occupies.
    /// </summary>
    public void SetUpSlot(string slotName, string characterName, GameObject prefab, bool flip)
    {
        PlotPointTemplate.Slot slot = _templateInstance.GetSlot(slotName);

        if (slot.addedGameObject != null)
        {
            GameObject.Destroy(slot.addedGameObject);
            slot.addedGameObject = null;
        }

        if (prefab != null)
        {
            GameObject prefabInstance = GameObject.Instantiate(prefab);
            slot.addedGameObject = prefabInstance;

            slot.gameObjectRoot.gameObject.SetActive(true);
            // The requested flip is XORed with the slot's own flip: flip true on a slot that is
            // already flipped gives false, so the object is not mirrored. Only the sign of the x
            // scale changes; its magnitude and the y and z values stay the same.
            bool actualFlip = flip ^ slot.flipped;
            slot.gameObjectRoot.localScale = actualFlip ? new Vector3(-Mathf.Abs(slot.gameObjectRoot.localScale.x), slot.gameObjectRoot.localScale.y, slot.gameObjectRoot.localScale.z) : new Vector3(Mathf.Abs(slot.gameObjectRoot.localScale.x), slot.gameObjectRoot.localScale.y, slot.gameObjectRoot.localScale.z);

            prefabInstance.transform.SetParent(slot.gameObjectRoot, false);
            prefabInstance.transform.localPosition = Vector3.zero;
        }
        else
        {
            slot.gameObjectRoot.gameObject.SetActive(false);
        }

        // A later SetUpSlot for the same character moves the alias to the new slot, while the old
        // slot keeps its object.
        if (!string.IsNullOrEmpty(characterName))
        {
            if (_slotsCharacterAliases.ContainsKey(characterName))
                _slotsCharacterAliases[characterName] = slotName;
            else
                _slotsCharacterAliases.Add(characterName, slotName);
        }
        else if (characterName != null && _slotsCharacterAliases.ContainsKey(characterName))
        {
            _slotsCharacterAliases.Remove(characterName);
        }
    }

    public void PlayAnimation(PlotPointAnimation animation)
    {
    }

    public IEnumerator WaitForAnimation(PlotPointAnimation animation)
    {
        yield return null;
    }

    public void StopAnimation(PlotPointAnimation animation)
    {
    }

    public void SkipAllAnimations()
    {
    }

    public void ShowCharacterBubble(string characterName, bool show, OffscreenBubbleType offscreenBubbleType)
    {
        // Indexing the alias map throws KeyNotFoundException if SetUpSlot never placed this
        // character; the same holds for the two methods below.
        _templateInstance.SetDialogueForSlot(_slotsCharacterAliases[characterName], null, offscreenBubbleType);
    }

    public void SetDialogueText(string characterName, string text, OffscreenBubbleType offscreenBubbleType)
    {
        // Random.Range with ints excludes the maximum, so the index runs from 0 to Count - 1,
        // which is 0 to 5 for the six clips Run loads.
        AudioController.instance.PlayOneShot(_voiceBloops[UnityEngine.Random.Range(0, _voiceBloops.Count)], 1.0f);
        _templateInstance.SetDialogueForSlot(_slotsCharacterAliases[characterName], text, offscreenBubbleType);
    }

    public GameObject LookupCharacterRoot(string characterName)
    {
        // Returns the object SetUpSlot added to the character's slot, or null if that slot was
        // last set up without a prefab.
        return _templateInstance.GetSlot(_slotsCharacterAliases[characterName]).addedGameObject;
    }

    public GameObject LookupTemplateRoot()
    {
        return this._templateInstance.gameObject;
    }

    public GameObject LookupShot(string shot)
    {
        return _templateInstance.LookupShot(shot);
    }

    protected override void HandleBackButtonPressed()
    {
        // The back button is handled like a tap, so it releases a pending WaitForInput.
        HandlePlayerTap();
    }

    /// <summary>
    /// Ends the current WaitForInput by clearing its flag. Taps made during DelayInput are dropped,
    /// not queued.
    /// </summary>
    public void HandlePlayerTap()
    {
        if (_inputIsDelayed)
            return;

        _waitingForInput = false;
    }

    public void SetContinueButtonActive(bool state)
    {
        _templateInstance.SetContinueButtonActive(state);
    }

    /// <summary>
    /// Moves and scales the scene root so the named shot fills it, easing along a curve over the
    /// given time, and updates the foreground parallax on each frame.
    /// </summary>
    public IEnumerator TransitionShot(string shot, ShotTransition transition, float time, AnimationCurve customCurve = null)
    {
        switch (transition)
        {
            case ShotTransition.Instant:
                // Instant uses a curve that is 1 everywhere and starts t at 1, so the loop runs
                // once and snaps to the target in a single frame.
                customCurve = AnimationCurve.Linear(0, 1, 1, 1);
                break;
            case ShotTransition.Pan:
                // Pan eases in and out; any other transition keeps the caller's customCurve.
                customCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
                break;
        }

        GameObject go = _templateInstance.LookupShot(shot);
        Vector3 startTranslation = _templateInstance.sceneRoot.transform.localPosition;
        Vector3 startScale = _templateInstance.sceneRoot.transform.localScale;
        // The fit matrix gives the position and scale that make the shot's rect fill the scene
        // root's rect. Its translation and scale are the targets of the lerp below.
        Matrix4x4 mtx = go.GetComponent<RectTransform>().GetRectTransformFitMatrix(_templateInstance.sceneRoot.GetComponent<RectTransform>(), true);

        GameObject leftmostShot = _templateInstance.leftmostShot;
        GameObject rightmostShot = _templateInstance.rightmostShot;
        // The horizontal span between the outermost shots, used to turn the scene position into a
        // parallax fraction.
        double totalDistance = rightmostShot.transform.localPosition.x - leftmostShot.transform.localPosition.x;

        Vector3 translation = mtx.GetTranslation();
        Vector3 scale = mtx.GetScale();

        float t = transition == ShotTransition.Instant ? 1f : 0.0f;
        do
        {
            // Each frame, t grows by that frame's share of the duration. With time 2 at 60 frames
            // per second, each step adds about 0.0083 and t reaches 1 after about 120 frames. The
            // clamp lands the last step exactly on the target.
            t += Time.deltaTime / time;
            t = Mathf.Min(1f, t);

            // LerpUnclamped lets curves that overshoot 0 or 1 carry the scene past its endpoints.
            float adjustedT = customCurve.Evaluate(t);
            _templateInstance.sceneRoot.transform.localPosition = Vector3.LerpUnclamped(startTranslation, translation, adjustedT);
            _templateInstance.sceneRoot.transform.localScale = Vector3.LerpUnclamped(startScale, scale, adjustedT);

            if (totalDistance > 0)
            {
                // For example, leftmost at x 0, rightmost at 1000 and the scene root at 250 gives
                // 0.25. The check above skips parallax when the span is zero or negative, so there
                // is no division by zero.
                double percentageFromLeft = (_templateInstance.sceneRoot.transform.localPosition.x - leftmostShot.transform.localPosition.x) / totalDistance;
                _templateInstance.UpdateFGParallax(percentageFromLeft, go.GetComponent<RectTransform>().rect.width);
            }

            yield return new WaitForEndOfFrame();
        } while (t < 1f);
    }

    /// <summary>
    /// Yields every frame until HandlePlayerTap clears the flag.
    /// </summary>
    public IEnumerator WaitForInput()
    {
        _waitingForInput = true;
        while (_waitingForInput)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Waits for a tap and then calls onComplete; ShowPlotPointResult uses this for the reward
    /// step.
    /// </summary>
    public IEnumerator WaitForInput(Action onComplete)
    {
        yield return StartCoroutine(WaitForInput());

        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// Drops the voice clips, hides the result display, destroys the template, and clears the alias
    /// map and data. It runs on enable, at the start of Run and after a sequence's last action.
    /// </summary>
    public void Reset()
    {
        _voiceBloops = null;
        _resultDisplay.SetActive(false);

        if (_templateInstance != null)
        {
            GameObject.Destroy(_templateInstance.gameObject);
            _templateInstance = null;
        }

        _slotsCharacterAliases.Clear();
        _data = null;
    }

    /// <summary>
    /// The number of plot points currently running across all instances. RunPlotPoint raises it,
    /// and EndPlotPoint lowers it once per run.
    /// </summary>
    public static int activePlotPointCount;



    /// <summary>
    /// Stops any sequence still running on this dialog and ends it before resetting, so saving and
    /// the active count are restored before the new run raises them again.
    /// </summary>
    public void Run(PlotPointSequenceData data, Action onComplete = null, bool isOverlay = false)
    {
        if (_runningCoroutine != null)
            StopCoroutine(_runningCoroutine);
        EndPlotPoint();

        Reset();

        // The voice clips are reloaded from the audio configuration on each run, because Reset
        // cleared them.
        _voiceBloops = new List<AudioClip>()
        {
            DataManager.instance.audioConfigurationData.voice2.asset,
            DataManager.instance.audioConfigurationData.voice3.asset,
            DataManager.instance.audioConfigurationData.voice4.asset,
            DataManager.instance.audioConfigurationData.voice5.asset,
            DataManager.instance.audioConfigurationData.voice6.asset,
            DataManager.instance.audioConfigurationData.voice7.asset
        };

        _data = data;
        _runningCoroutine = StartCoroutine(RunPlotPoint(data, onComplete));
    }

    private IEnumerator RunPlotPoint(PlotPointSequenceData data, Action onComplete = null)
    {
        // The setting is captured before it is forced on, so EndPlotPoint can restore the value
        // the game had.
        _origSaveSetting = BaseGameController.instance.settings.blockSaving;
        ScreenManager.instance.HideOverlay();
        ScreenManager.instance.keepOverlayActive = false;

        activePlotPointCount++;
        _plotPointRunning = true;
        BaseGameController.instance.settings.blockSaving = true;
        // Each action's enumerator is stepped here and every value it yields is passed up, so a
        // wait inside an action pauses this coroutine. Actions run strictly in list order, each
        // finishing before the next starts.
        foreach (PlotPointAction action in data.actions)
        {
            IEnumerator enumerator = action.Perform(this);
            // Scene setups are counted on both the per-dialog counter and the shared counter
            // before the loop below steps the action's enumerator.
            if (action is SceneSetup)
            {
                _sceneSetupCount++;
                _totalActiveSceneSetups++;
            }

            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }

        // Reset and EndPlotPoint run before onComplete, so a callback that shows the result or
        // starts another run finds a cleared dialog with saving restored.
        Reset();
        EndPlotPoint();

        _runningCoroutine = null;
        if (onComplete != null)
            onComplete();
    }

    private void EndPlotPoint()
    {
        // The running flag lets Run, the end of RunPlotPoint and OnClosed all call this, while
        // saving is restored and the count lowered only once per run.
        if (!_plotPointRunning)
            return;
        _plotPointRunning = false;
        BaseGameController.instance.settings.blockSaving = _origSaveSetting;
        activePlotPointCount--;
    }

    /// <summary>
    /// Shows the reward text and waits for a tap before calling onComplete. The wait is stored as
    /// the running coroutine, so a later Run stops it.
    /// </summary>
    private void ShowPlotPointResult(string description, Action onComplete = null)
    {
        _resultText.text = description;
        _resultDisplay.SetActive(true);

        _runningCoroutine = StartCoroutine(WaitForInput(onComplete));
    }
}
