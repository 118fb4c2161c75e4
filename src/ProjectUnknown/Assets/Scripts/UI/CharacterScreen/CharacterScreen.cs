/*
 * A Unity screen that lists every character card, keeps HUD visibility, card and currency
 * subscriptions and the scroll view's top bars in step while shown, and animates the scroll view
 * to centre a chosen card or frame. OnScreenEnter adds event handlers that OnScreenExit removes,
 * then rebuilds the card list only if the user's character count changed since the last build.
 * Every scroll request runs through ScrollToCenter. A frame scroll marks SequenceService as
 * delayed and keeps a completion callback, which StopFrameScroll fires early when a newer scroll
 * interrupts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using SoltaVex.Core;
using SoltaVex.Localization;
using SoltaVex.Screens;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Screens
{
	public class CharacterScreen : ScreenBase
	{
		[SerializeField] private CharacterScreenList _list;			
		[SerializeField] private ScrollRect _screenScroller;
		[SerializeField] private AnimationCurve _scrollCurve;
		[SerializeField] private TextMeshProUGUI _characterCount;

		[SerializeField] private GameObject _barLeft;
		[SerializeField] private GameObject _barCenter;
		[SerializeField] private GameObject _barRight;
		
		[SerializeField] private Button _closeButton;
		[SerializeField] private Animator _characterSparkles;

		private Coroutine _revealCharacterCoroutine;
		private CharacterData _characterToReveal;
		private bool _characterSparkleActive;

		private Action _scrollCompleteCallback;
		/// <summary>
		/// Last vertical scroll value seen by Update, so bar visibility is only rechecked when the
		/// scroll position moves.
		/// </summary>
		private float _lastNormalizedY;

		private Coroutine _scrollingCoroutine;


		/// <summary>
		/// Starts at -1, which no real count equals, so the first UpdateHud call always builds the
		/// list.
		/// </summary>
		private int _cachedUnlockedCharacterCount = -1;

		public Button closeButton
		{
			get
			{
				return _closeButton;
			}
		}

		public override void Initialize()
		{
		}

		public override void OnScreenEnter()
		{
			base.OnScreenEnter();
			// With hideHudOnMap set, both HUD bars are hidden on this screen; otherwise both are
			// shown.
			if (ScreenManager.instance.hideHudOnMap)
			{
				HudManager.instance.ShowTopHud(false);
				HudManager.instance.ShowBottomHud(false);
			}
			else
			{

				HudManager.instance.ShowTopHud(true);
				HudManager.instance.ShowBottomHud(true);
			}

			UserData.current.cards.onCardsChanged += Refresh;
			UserData.current.onLiquorsChanged += HandleCurrencyChanged;
			UserData.current.onCashChanged += HandleCurrencyChanged;

			UpdateHud();

			BadgeNotificationService.instance.ResetNewCharacterFlag();

			// Resets the view to the top-left, since (0,1) is top in normalized scroll
			// coordinates.
			_screenScroller.normalizedPosition = new Vector2(0,1);
		}

		private void Update()
		{
			if (_screenScroller.verticalNormalizedPosition != _lastNormalizedY)
			{
				_lastNormalizedY = _screenScroller.verticalNormalizedPosition;

				// A value above 1 means the content is dragged past its top edge, for example by
				// elastic overscroll, and the bars are hidden then. The small margin keeps
				// rounding just above 1 from toggling them.
				if (_lastNormalizedY > 1.001f)
				{
					if (_barLeft.activeSelf)
					{
						_barLeft.SetActive(false);
					}
					if (_barCenter.activeSelf)
					{
						_barCenter.SetActive(false);
					}
					if (_barRight.activeSelf)
					{
						_barRight.SetActive(false);
					}
				}
				else
				{
					if (!_barLeft.activeSelf)
					{
						_barLeft.SetActive(true);
					}
					if (!_barCenter.activeSelf)
					{
						_barCenter.SetActive(true);
					}
					if (!_barRight.activeSelf)
					{
						_barRight.SetActive(true);
					}
				}
			}
			
				
			base.Update();
		}

		public override void OnScreenExit()
		{
			base.OnScreenExit();
			UserData.current.cards.onCardsChanged -= Refresh;
			UserData.current.onLiquorsChanged -= HandleCurrencyChanged;
			UserData.current.onCashChanged -= HandleCurrencyChanged;
		}

		/// <summary>
		/// The changed amount is ignored; any currency change just refreshes the list
		/// notifications.
		/// </summary>
		private void HandleCurrencyChanged(UserData user, double value)
		{
			Refresh();
		}
		
		public void Refresh()
		{
			_list.UpdateNotifications();
		}
		
		public void UpdateHud()
		{
			int characterCount = UserData.current.characters.Count();
			
			// A full rebuild (clear, setup, notifications) happens only when the number of owned
			// characters differs from the last build; otherwise the existing list only gets its
			// enter call.
			if (characterCount != _cachedUnlockedCharacterCount)
			{
				
				// Shows owned count over total count, for example 7/20.
				_characterCount.text = $"{UserData.current.characterCount}/{DataManager.instance.allCharacterDatas.Count()}";

				_list.Clear();

				IEnumerable<CharacterData> allCharacters = DataManager.instance.allCharacterDatas;				
				_list.Setup(HandleCharacterCardPressed, allCharacters);


				_list.UpdateNotifications();

				_cachedUnlockedCharacterCount = characterCount;
			}
			else
			{
				_list.OnScreenEnter();
			}
			
		}

		public void HandleCloseButtonPressed()
		{
			ScreenManager.instance.ShowScreen(ScreenID.Map);
			AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.closeMenu.asset);
		}

		public void HandleGalleryPressed()
		{
			ScreenManager.instance.ShowScreen(ScreenID.Swag);
		}
		

		private void HandleCharacterCardPressed(Character character)
		{
			// Card taps are ignored while a character reveal sequence is running.
			if (ScreenManager.instance.inCharacterRevealSequence)
			{
				return;
			}
			
			// The character is handed to the dialog in the ready callback, once the dialog has
			// loaded.
			ScreenManager.instance.ShowDialogAsync<UpgradeCharacterCardDialog>("UpgradeCharacterCardDialog", true, false, (dialog) => { dialog.Show(character); });
		}

		public CharacterCardDisplay GetCardItemFromCharacter(Character character)
		{
			return _list.GetCardItemFromCharacter(character);
		}

		public void ScrollToCharacter(Character character, float delay)
		{
			// A null character or a character with no card in the list does nothing.
			if (character == null)
			{
				return;
			}
			
			CharacterCardDisplay characterCard = GetCardItemFromCharacter(character);
			if (characterCard != null)
			{
				StartCoroutine(ScrollToCharacterCoroutine(characterCard.gameObject, delay));
			}
			
		}
		
		public void ScrollToCharacter(CharacterData characterData, float delay)
		{
			if (characterData == null)
			{
				return;
			}

			Character character = UserData.current.GetCharacterFromCharacterData(characterData);
			ScrollToCharacter(character, delay);
		}

		private IEnumerator ScrollToCharacterCoroutine(GameObject go, float delay)
		{
			// Holds the scroll until the Character screen is current, so a request made during the
			// screen change still lands.
			yield return new WaitWhile(() => ScreenManager.instance.currentScreenID != ScreenID.Character);

			if (delay > 0)
			{
				yield return new WaitForSeconds(delay);
			}

			// Converts the centre of the card's world rect into the content's local space, which
			// is what ScrollToCenter expects.
			Vector3 contentPosition = _screenScroller.content.InverseTransformPoint(Core.RectTransformExtensions.GetWorldRect(go.transform as RectTransform).center);

			StopFrameScroll();

			yield return StartCoroutine(ScrollToCenter(contentPosition));
		}

		/// <summary>
		/// Sets delaySequence and clears it only through the default DoneScrolling callback, so a
		/// caller that passes its own callback must handle that flag itself. The returned coroutine
		/// can be yielded on to wait for the scroll.
		/// </summary>
		public Coroutine ScrollToFrame(GameObject gameObject, Action onScrollComplete = null)
		{
			SequenceService.instance.delaySequence = true;

			StopFrameScroll();

			Vector3 contentPosition = _screenScroller.content.InverseTransformPoint(gameObject.transform.position);

			if (onScrollComplete == null)
			{
				onScrollComplete = DoneScrolling;
			}

			_scrollingCoroutine = StartCoroutine(ScrollToCenter(contentPosition, onScrollComplete));

			return _scrollingCoroutine;
		}
		
		// Stops a frame scroll that is still running, and calls its completion as though it had ended.
		private void StopFrameScroll()
		{
			// Only a scroll started by ScrollToFrame is stored in _scrollingCoroutine, so only
			// that kind can be stopped here.
			if (_scrollingCoroutine != null)
			{
				StopCoroutine(_scrollingCoroutine);
				_scrollingCoroutine = null;
				if (_scrollCompleteCallback != null)
				{
					_scrollCompleteCallback();
					_scrollCompleteCallback = null;
				}
			}
		}

		private IEnumerator ScrollToCenter(Vector2 contentPosition, Action onScrollComplete = null)
		{
			// Offsetting by the viewport centre aims to place the point in the middle of the view
			// rather than at its corner.
			Vector2 target = contentPosition + _screenScroller.viewport.rect.center;
			// Convert in to normalized (0, 1) scroll coordinates
			Rect contentRect = _screenScroller.content.rect;
			Rect scrollRangeRect = new Rect(contentRect.position, new Vector2(contentRect.width - _screenScroller.viewport.rect.width, contentRect.height - _screenScroller.viewport.rect.height));
			Vector2 currentNormalized = _screenScroller.normalizedPosition;
			// Each axis is divided by the scroll range's far edge and clamped to 0..1, so a target
			// beyond the range stops at the end.
			Vector2 targetNormalized = new Vector2(Mathf.Clamp01(target.x / scrollRangeRect.max.x), Mathf.Clamp01(target.y / scrollRangeRect.max.y));
			// Get the absolute distance we need to scroll the content
			Vector2 dV = targetNormalized - currentNormalized;
			// Calculate the distance to scroll to normalize the distance modifier
			float distanceModifier = dV.magnitude;
			// Stored in a field so StopFrameScroll can still call it if this coroutine is stopped
			// early.
			_scrollCompleteCallback = onScrollComplete;

			float t = 0.0f;
			while (t < 1.0f)
			{
				// Use the distance to the target to calculate the distance modifier for the curve, so that no matter how far we scroll, the animation plays out in the same amount of time
				t += Time.deltaTime / distanceModifier;
				// Progress rises by deltaTime divided by the normalized distance, so the scroll
				// lasts that many seconds; with a distance of 0.5 it takes 0.5 seconds. A zero
				// distance gives an infinite step, clamped to 1, which ends in one frame.
				t = Mathf.Clamp01(t);
				// And lerp to the correct position
				_screenScroller.normalizedPosition = Vector2.LerpUnclamped(currentNormalized, targetNormalized, _scrollCurve.Evaluate(t));
				yield return new WaitForEndOfFrame();
			}

			if (_scrollCompleteCallback != null)
			{
				_scrollCompleteCallback();
				_scrollCompleteCallback = null;
			}
			yield break;
		}

		private void DoneScrolling()
		{
			SequenceService.instance.delaySequence = false;
		}

		private void SparkleDone()
		{
			_characterSparkleActive = false;
		}

		private void OnDestroy()
		{
			// Drops any pending completion so nothing fires after the screen is destroyed.
			_scrollCompleteCallback = null;
		}
	}
}
