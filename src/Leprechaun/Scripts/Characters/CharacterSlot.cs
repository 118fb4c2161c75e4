/*
 * Shows a character's large portrait in a UI slot only when game data is initialized and the
 * current user has unlocked that character; otherwise the image is cleared and hidden.
 * ShowCharacterUnlock refreshes the image, fades the slot in over one second, then runs the
 * optional callback.
 */
using UnityEngine;
using System.Collections;
using SoltaVex.Core;
using UnityEngine.UI;

public class CharacterSlot : MonoBehaviour
{
	[WeakReference]
	[SerializeField]
	private ResourcesReferenceCharacter _character;
	[SerializeField]
	private Image _image;
    [SerializeField]
    private CanvasGroup _canvasGroup;

    public CharacterData characterData { get { return _character.asset; } }

    public void ShowCharacterUnlock(System.Action onComplete = null)
    {
        StartCoroutine(CharacterUnlockSequence(onComplete));
    }

    IEnumerator CharacterUnlockSequence(System.Action onComplete = null)
    {
        this.UpdateCharacterImage();
        // UpdateCharacterImage sets alpha to 1 for an unlocked character, so alpha is reset to 0
        // afterwards to start the fade from invisible.
        _canvasGroup.alpha = 0f;

        // Alpha rises from 0 toward 1 as one second of frame time passes: with 0.25 s elapsed,
        // secondsRemaining is 0.75 and alpha is 0.25.
        float secondsRemaining = 1f;
        while (secondsRemaining > 0f)
        {
            float ratio = secondsRemaining / 1f;
            _canvasGroup.alpha = 1f - ratio;
            secondsRemaining -= Time.deltaTime;
            yield return null;
        }

        // The loop exits with alpha just under 1, so it is pinned to fully visible before
        // onComplete runs.
        _canvasGroup.alpha = 1f;

        if (onComplete != null)
        {
            onComplete();
        }

        yield break;
    }

    public void UpdateCharacterImage()
    {
        // A missing reference, a missing asset or a locked character all clear the sprite and
        // disable the image.
        if (_character != null && _character.asset != null)
        {
			if (DataManager.instance.isInitialized && UserData.current.IsCharacterUnlocked(_character.asset))
            {
				_image.enabled = true;
                _image.sprite = _character.asset.largeSprite;
                _canvasGroup.alpha = 1f;
            }
            else
            {
                _image.sprite = null;
                _image.enabled = false;
            }
        }
        else
        {
            _image.sprite = null;
            _image.enabled = false;
        }
    }
}
