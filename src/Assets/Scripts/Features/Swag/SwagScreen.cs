/*
 * Keeps the character gallery in step with the user's data. Initializing or entering the screen
 * refreshes the image of every active child CharacterSlot and rewrites the owned-count text. An
 * unlock request finds the slot for a CharacterData, scrolls sideways to it, and hands the
 * animation and callback to that slot.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Services.Debugging;

/// <summary>
/// Controls the display of our SwagScreen, to scroll to the CharacterSlots and update them
/// </summary>
public class SwagScreen : ScreenBase
{
	[SerializeField] private ScrollRect _scrollView;
	[SerializeField] private TMPro.TextMeshProUGUI _progressText;

	public override void Initialize()
	{
		UpdateCharacterSlots();
	}

	public override void OnScreenEnter()
	{
		base.OnScreenEnter();
		UpdateCharacterSlots();
	}

	private void UpdateCharacterSlots()
	{
		CharacterSlot[] characterSlots = GetComponentsInChildren<CharacterSlot>();
		for(int i = 0; i < characterSlots.Length; i++)
		{
			characterSlots[i].UpdateCharacterImage();
		}

		// The denominator is the number of active child slots found, not a total from the user
		// data. For example, 4 owned with 12 slots reads 4/12.
		_progressText.text = string.Format("Characters Owned: {0}/{1}", UserData.current.characterCount, characterSlots.Length);
	}

	public void ShowCharacterUnlock(CharacterData characterData, System.Action onComplete = null)
	{
		CharacterSlot characterSlot = GetCharacterSlotFromCharacterData(characterData);

		// With no matching slot nothing scrolls or animates, and onComplete is never called.
		if(characterSlot != null)
		{
			SnapTo(characterSlot.GetComponent<RectTransform>());

			characterSlot.ShowCharacterUnlock(onComplete);
		}
	}

	private void SnapTo(RectTransform target)
	{
		Canvas.ForceUpdateCanvases();

		// Both positions are expressed in the scroll view's local space, and their difference
		// becomes the content's anchored position. For example, content at x=-100 and target at
		// x=200 give x=-300. Zeroing y limits the snap to horizontal movement.
		Vector2 targetPos =
			(Vector2)_scrollView.transform.InverseTransformPoint(_scrollView.content.position) -
			(Vector2)_scrollView.transform.InverseTransformPoint(target.position);
		targetPos.y = 0;

		_scrollView.content.anchoredPosition = targetPos;
	}

	public void HandleCharacterPressed(CharacterSlot characterSlot)
	{
		SoltaVex.Services.Debugging.Debug.Log(characterSlot.characterData.name);
	}

	private CharacterSlot GetCharacterSlotFromCharacterData(CharacterData characterData)
	{
		CharacterSlot[] characterSlots = GetComponentsInChildren<CharacterSlot>();
		for(int i = 0; i < characterSlots.Length; i++)
		{
			if(characterSlots[i].characterData == characterData)
				return characterSlots[i];
		}

		return null;
	}
}
