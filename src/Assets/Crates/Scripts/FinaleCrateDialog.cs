/*
 * Runs the season finale as a state machine held in _finaleSequence and stepped by
 * AdvanceSequence. With crate data it cuts from the trunk to a busted frame, then pans back to the
 * trunk for the reward items. It may then hand off to a character reveal, and after that fades in
 * a season-complete panel whose continue tap fades it out and closes the dialog. Without crate
 * data the root container is hidden and the flow jumps straight to that panel. TransitionFrame and
 * TransitionAlpha drive each step and call back into the sequence when they finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SoltaVex;
using SoltaVex.Core;
using SoltaVex.Services.Mentor;

public class FinaleCrateDialog : CrateDialog
{
	/// <summary>
	/// Stages only move forward: None goes to Busted or straight to SeasonComplete, Busted goes to
	/// Reward, Reward goes to SeasonComplete, and then Finished, where advancing does nothing.
	/// </summary>
	public enum FinaleSequence
	{
		None,
		Busted,
		Reward,
		SeasonComplete,
		Finished
	}

	public enum FinalePanel
	{
		None,
		Root,
		Busted,
		Trunk,
		Complete
	}
	
	public enum FinaleTransition
	{
		Cut,
		Pan,
		Custom
	}

	[SerializeField] [Header("Busted Frame")]
	private GameObject _bubbles;
	[SerializeField]
	private GameObject _bustedText;
	
	[SerializeField] [Header("Panels")]
	private GameObject _bustedPanel;
	[SerializeField]
	private GameObject _trunkPanel;
	[SerializeField]
	private GameObject _seasonComplete;
	[SerializeField]
	private GameObject _seasonCompleteText;

	[SerializeField] [Header("")]
	private GameObject _rootContainer;
	[SerializeField]
	private Image _rootBackground;
	[SerializeField]
	private Button _continueButton;

	/// <summary>
	/// Set once the season-complete continue button appears; while true, the next accepted tap
	/// fades the panel out instead of stepping through items.
	/// </summary>
	private bool _completeSeasonButtonActive = false;
	private FinaleSequence _finaleSequence = FinaleSequence.None;

	protected override void OnShow ()
	{
		_continueButton.GetComponent<Button>().interactable = false;
		_continueButton.GetComponent<CanvasGroup>().alpha = 0.0f;
		_bustedText.GetComponent<CanvasGroup>().alpha = 0.0f;
	}

	protected override void SetupInitialState ()
	{
		// With no crate data the base item setup is skipped and the root container is only made
		// invisible, matching the path in AdvanceSequence that goes straight to the
		// season-complete panel.
		if (null == _crateData)
		{
			_rootContainer.GetComponent<CanvasGroup>().alpha = 0.0f;
		}
		else
		{
			base.SetupInitialState();
		}
	}

	// BUSTED //

	public void StartBustedFrame()
	{
		_finaleSequence = FinaleSequence.Busted;
		StartCoroutine(ShowBustedFrame(0.5f));
	}
	public IEnumerator ShowBustedFrame (float time)
	{
		yield return new WaitForSeconds(time);

		// The sound and text come 0.5 s after StartBustedFrame, and EndBustedFrame advances 2.5 s
		// later, so the busted frame lasts about 3 s in total.
		Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.bustedScreen.asset, 1);

		_bustedText.GetComponent<Animator>().SetTrigger("Enter");
		_bustedText.GetComponent<CanvasGroup>().alpha = 1.0f;

		StartCoroutine(EndBustedFrame(2.5f));
	}
	public IEnumerator EndBustedFrame (float time)
	{
		yield return new WaitForSeconds(time);

		AdvanceSequence();
	}

	public void SetFinaleSequenceStatusToReward()
	{
		_finaleSequence = FinaleSequence.Reward;
	}

	// COMPLETE SEASON //

	public void StartSeasonCompleteFadeIn()
	{
		_crateContinueButton.SetActive(false);

		// Only the panel fade carries the callback, so DoneSeasonCompleteFadeIn runs once even
		// though the text fades alongside it.
		StartCoroutine(TransitionAlpha(_seasonComplete, 0.0d, 1.0d, 0.75f, DoneSeasonCompleteFadeIn));
		StartCoroutine(TransitionAlpha(_seasonCompleteText, 0.0d, 1.0d, 0.75f));
	}
	public void DoneSeasonCompleteFadeIn()
	{
		StartCoroutine(ShowSeasonCompleteContinue());
	}
	public IEnumerator ShowSeasonCompleteContinue()
	{
		// The stinger plays at once; the tap area and continue button are enabled only after the 2
		// s wait.
		Singleton<AudioController>.instance.PlayStinger(Singleton<DataManager>.instance.audioConfigurationData.seasonCompleteStinger.asset, 1.0f, 0.0f, 0.0f, 0.25f);

		yield return new WaitForSeconds(2.0f);

		_tapArea.gameObject.SetActive(true);
		_tapArea.interactable = true;

		_completeSeasonButtonActive = true;

		_continueButton.GetComponent<Button>().interactable = true;
		_continueButton.GetComponent<CanvasGroup>().alpha = 1.0f;
	}

	public void StartSeasonCompleteFadeOut()
	{
		_rootContainer.SetActive(false);

		StartCoroutine(TransitionAlpha(_seasonComplete, 1.0d, 0.0d, 0.5f, DoneSeasonCompleteFadeOut));
		StartCoroutine(TransitionAlpha(_seasonCompleteText, 1.0d, 0.0d, 0.5f));
	}
	public void DoneSeasonCompleteFadeOut()
	{
		AdvanceSequence();
	}

	// SEQUENCE LOGIC //

	public void AdvanceSequence()
	{
		switch (_finaleSequence)
		{
			case FinaleSequence.None:

				// Trunk or Busted?

				if (null != _crateData)
				{
					// Cut ignores the 1.0 time, so the container jumps to the busted panel on the
					// first frame and StartBustedFrame runs right after.
					StartCoroutine(TransitionFrame(FinalePanel.Trunk, FinalePanel.Busted, FinaleTransition.Cut, 1.0f, StartBustedFrame));
				}
				else
				{
					// The panel fades in over only 0.1 s, and DoneSeasonCompleteFadeIn then brings
					// up the continue button.
					_finaleSequence = FinaleSequence.SeasonComplete;

					StartCoroutine(TransitionAlpha(_seasonComplete, 0.0d, 1.0d, 0.1f, DoneSeasonCompleteFadeIn));
				}
				break;
				
			// Pans over 1 s from the busted panel back to the trunk. The stage becomes Reward only
			// when the pan finishes, so taps stay ignored until then.
			case FinaleSequence.Busted:
				
				// Busted -> Reward
				
				StartCoroutine(TransitionFrame(FinalePanel.Busted, FinalePanel.Trunk, FinaleTransition.Pan, 1.0f, SetFinaleSequenceStatusToReward));
				break;

			case FinaleSequence.Reward:

				// If a new character was added, transition to character reveal, after that return to dialog.
				// If no new character, go right to the season complete fade in.

				if (_newlyAddedCharacter != null)
				{
					// The dialog is deactivated during the reveal. OnNewCharacterRevealDone
					// reactivates it, clears _newlyAddedCharacter and advances again, so the
					// second pass takes the else branch.
					SoltaVex.ThirdParty.TaskManager.TaskManager.CreateTask(ScreenManager.instance.PlayCharacterRevealSequence(_newlyAddedCharacter, OnNewCharacterRevealDone)).Start();
					gameObject.SetActive(false);
				}
				else
				{
					_finaleSequence = FinaleSequence.SeasonComplete;
					StartSeasonCompleteFadeIn();
				}
				break;

			case FinaleSequence.SeasonComplete:

				// Set first so any further advance or tap does nothing while the close coroutine
				// runs.
				_finaleSequence = FinaleSequence.Finished;

				_closeCoroutine = StartCoroutine(CloseSequence());
				ScreenManager.instance.ShowOverlay(Color.black, 1.0f);
				break;

			case FinaleSequence.Finished:
			default:
				break;
		}
	}
	void OnNewCharacterRevealDone()
	{
		gameObject.SetActive(true);
		_newlyAddedCharacter = null;

		// hacky as heck: turn off the original trunk card view which got turned off in the reveal sequence
		_rootContainer.SetActive(false);

		AdvanceSequence();
	}

	public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData data)
	{
		if (_isCrateOpen)
		{
			return;
		}

		_crowbar.localScale = Vector3.one;
		_isCrateOpening = true;

		if (_finaleSequence == FinaleSequence.Reward)
		{
			Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.crowBarPull.asset, 1);
		}
	}

	// TouchListener overrides //

	protected override void Update ()
	{
		// Base per-frame logic runs only in the Reward stage, where the tap area is also forced
		// interactable every frame.
		switch (_finaleSequence)
		{
			case FinaleSequence.Busted:
				break;
			case FinaleSequence.Reward:
				base.Update();
				_tapArea.interactable = true;
				break;
			case FinaleSequence.SeasonComplete:
				break;
		}
	}

	public override void HandleButtonTapped()
	{
		// Taps are ignored while a crate exists but is not yet open, and in any stage other than
		// Reward or SeasonComplete.
		if ((_crateData != null && !_isCrateOpen)
			||
			(_finaleSequence != FinaleSequence.Reward && _finaleSequence != FinaleSequence.SeasonComplete))
		{
			return;
		}

		if (_completeSeasonButtonActive)
		{
			_completeSeasonButtonActive = false;
			_continueButton.GetComponent<Button>().interactable = false;
			_continueButton.GetComponent<CanvasGroup>().alpha = 0.0f;

			ScreenManager.instance.ShowOverlay(Color.black, 1.0f);
			ScreenManager.instance.keepOverlayActive = true;

			StartSeasonCompleteFadeOut();
		}
		else
		{
			// A tap during an item animation skips to its end by firing the trigger named after
			// the current base-layer state plus " Final". States other than the four listed get no
			// trigger, but the flag is still cleared.
			if (_isAnimationPlaying == true)
			{
				_isAnimationPlaying = false;

				if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Currency"))
				{
					_animator.SetTrigger("Currency Final");
				}
				else if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Character Card"))
				{
					_animator.SetTrigger("Character Card Final");
				}
				else if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Business Card"))
				{
					_animator.SetTrigger("Business Card Final");
				}
				else if (_animator.GetCurrentAnimatorStateInfo(0).IsName("New Character"))
				{
					_animator.SetTrigger("New Character Final");
				}
			}
			else
			{
				// When the first item is cash and not yet shown, this tap re-runs setup and
				// ShowItem without moving _index. Otherwise _index steps forward until the last
				// item; with 3 items and _index at 2, the next tap calls AdvanceSequence.
				_itemsRemaining--;

				if (_isFirstItemCash == true && _isCashShown == false && _items.Count > 0)
				{
					// first item is cash and cash isn't shown yet

					_isCashShown = true;

					SetupInitialState();
					StartCoroutine(ShowItem());
				}
				else if (_index < _items.Count - 1)
				{
					_index++;
					SetupInitialState();
					StartCoroutine(ShowItem());
				}
				else
				{
					AdvanceSequence();
					return;
				}
			}
		}
	}

	/// <summary>
	/// A pending new character starts its reveal without a wait; otherwise the black overlay is
	/// pinned on and the close waits 0.75 s. Then, when crate data exists, the crate is closed in
	/// user data and a TrunkOpenedEvent is sent, and the dialog closes.
	/// </summary>
	protected override IEnumerator OnCloseSequence ()
	{
		if (_newlyAddedCharacter != null)
		{
			ScreenManager.instance.StartCharacterReveal(_newlyAddedCharacter, ClearAddedCharacter);
			ScreenManager.instance.ShowOverlay(Color.black, 1.0f);
		}
		else
		{
			ScreenManager.instance.ShowOverlay(Color.black, 1.0f);
			ScreenManager.instance.keepOverlayActive = true;

			yield return new WaitForSeconds(0.75f);
		}

		if (null != _crateData)
		{
			UserData.current.CloseCrate(_crateData.crateType);
			Mentor.Instance.SendEvent(new TrunkOpenedEvent(_sourceForMentor, _subSourceForMentor,_crateData.crateType.ToString(), _crateData.name, _cashRewardForMentor, _rewardListForMentor));
		}
		
		Close();
		
		_closeCoroutine = null;
	}

	// TRANSITIONS //

	public IEnumerator TransitionFrame (FinalePanel sourcePanel, FinalePanel targetPanel, FinaleTransition transition, float time, System.Action onTransitionComplete = null)
	{
		// Cut uses a constant curve of 1 and starts t at 1, so the first frame clamps t to 1,
		// places the container at the end and exits. Pan starts t at 0; with time 1.0 at 60 fps, t
		// gains about 0.0167 per frame, so the eased move takes about 60 frames.
		AnimationCurve customCurve = null;
		float startT = 0.0f;

		if (FinaleTransition.Cut == transition)
		{
			customCurve = AnimationCurve.Linear(0, 1, 1, 1);
			startT = 1.0f;
		}
		else if (FinaleTransition.Pan == transition)
		{
			customCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		}

		GameObject targetPanelObject = null;
		GameObject sourcePanelObject = null;

		switch (sourcePanel)
		{
			case FinalePanel.None:
				sourcePanelObject = _rootContainer;
				break;
			case FinalePanel.Busted:
				sourcePanelObject = _bustedPanel;
				break;
			case FinalePanel.Trunk:
				sourcePanelObject = _trunkPanel;
				break;
			case FinalePanel.Complete:
				sourcePanelObject = _seasonComplete;
				break;
		}

		switch (targetPanel)
		{
			case FinalePanel.None:
				targetPanelObject = _rootContainer;
				break;
			case FinalePanel.Busted:
				targetPanelObject = _bustedPanel;
				break;
			case FinalePanel.Trunk:
				targetPanelObject = _trunkPanel;
				break;
			case FinalePanel.Complete:
				targetPanelObject = _seasonComplete;
				break;
		}

		// Only _rootContainer moves; its end position is the fit matrix's translation added to its
		// current local position.
		Vector3 startTranslation = _rootContainer.transform.localPosition;

		Matrix4x4 mtx = targetPanelObject.GetComponent<RectTransform>().GetRectTransformFitMatrix(sourcePanelObject.GetComponent<RectTransform>());
		Vector3 translation = mtx.GetTranslation() + startTranslation;
		
		float t = startT;
		float adjustedT;
		
		do
		{
			t += Time.deltaTime / time;
			t = Mathf.Min(1.0f, t);
			
			adjustedT = customCurve.Evaluate(t);
			
			_rootContainer.transform.localPosition = Vector3.LerpUnclamped(startTranslation, translation, adjustedT);
			
			yield return new WaitForEndOfFrame();
		}
		while (t < 1.0f);
		
		if (null != onTransitionComplete)
		{
			onTransitionComplete();
		}
	}
	public IEnumerator TransitionAlpha (GameObject targetObject, double startAlpha, double endAlpha, float time, System.Action onTransitionComplete = null)
	{
		// The do-while runs for at least one frame, and alpha follows t linearly; a 0.75 s fade
		// from 0 to 1 at 60 fps rises about 0.022 per frame.
		float t = 0.0f;
		
		CanvasGroup targetCanvasGroup = targetObject.GetComponent<CanvasGroup>();
		
		do
		{
			t += Time.deltaTime / time;
			t = Mathf.Min(1.0f, t);
			
			targetCanvasGroup.alpha = Mathf.Lerp((float)startAlpha, (float)endAlpha, t);
			
			yield return new WaitForEndOfFrame();
		}
		while (t < 1.0f);
		
		if (null != onTransitionComplete)
		{
			onTransitionComplete();
		}
	}
	public IEnumerator TransitionScale (GameObject targetObject, double startScale, double endScale, float time, System.Action onTransitionComplete = null)
	{
		// Uses the same timing as TransitionAlpha and scales x and y equally; new Vector3(x, y)
		// sets z to 0.
		float t = 0.0f;

		do
		{
			t += Time.deltaTime / time;
			t = Mathf.Min(1.0f, t);

			float newScale = Mathf.Lerp((float)startScale, (float)endScale, t);
			targetObject.transform.localScale = new Vector3(newScale, newScale);

			yield return new WaitForEndOfFrame();
		}
		while (t < 1.0f);

		if (null != onTransitionComplete)
		{
			onTransitionComplete();
		}
	}
}
