/*
 * Fills the texts of a locked and unlocked item display and clears them when its animation ends.
 * SetDescription writes the locked text. SetTitle writes the unlocked text unless a fixed message
 * is configured. HandleAnimationComplete clears the display, hides the object, and then notifies
 * listeners with itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemPresentation : MonoBehaviour
{
    [SerializeField] string _unlockedStateMessage = null;
    [SerializeField] Image _lockItemImage = null;
    [SerializeField] TextMeshProUGUI _lockItemTtext = null;
    [SerializeField] Image _unlockItemImage = null;
    [SerializeField] TextMeshProUGUI _unlockItemTtext = null;

    public event Action<ItemPresentation> onAnimationComplete;

    public string unlockedStateMessage
    {
        get
        {
            return _unlockedStateMessage;
        }
    }

    public void SetDescription(string text)
    {
        _lockItemTtext.text = text;
    }

    public void SetTitle(string text)
    {
        // A configured message that is not empty takes priority, and the title passed in is then
        // ignored.
        if (!string.IsNullOrEmpty(unlockedStateMessage))
        {
            _unlockItemTtext.text = unlockedStateMessage;
        }
        else
        {
            _unlockItemTtext.text = text;
        }
    }

    public void Reset()
    {
        _lockItemImage.gameObject.SetActive(false);
        _unlockItemImage.gameObject.SetActive(false);
        _lockItemTtext.text = string.Empty;
        _unlockItemTtext.text = string.Empty;
    }

    public void HandleAnimationComplete()
    {
        // Reset runs before the object is deactivated and the event fires last, so a listener gets
        // a cleared, inactive instance.
        Reset();
        gameObject.SetActive(false);

        if (onAnimationComplete != null)
        {
            onAnimationComplete(this);
        }
    }
}
