/*
 * Shows a character's small icon, or a question mark instead while the current user has not
 * unlocked that character. Setup must run before OnScreenEnter, which rechecks the lock on each
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssociatedCharacterItem : MonoBehaviour
{
    [SerializeField] private Image _icon = null;
    [SerializeField] private GameObject _questionMark = null;

    private CharacterData _characterData = null;
    private Character _character = null;

    public void Setup(CharacterData characterData)
    {
        _characterData = characterData;
        // The user's character is resolved once here and reused by every later unlock check.
        _character = UserData.current.GetCharacterFromCharacterData(_characterData);

        _icon.sprite = _characterData.smallSprite;
    }

    public void OnScreenEnter()
    {
        var characterUnlocked = UserData.current.IsCharacterUnlocked(_character);
        _questionMark.SetActive(!characterUnlocked);
        _icon.gameObject.SetActive(characterUnlocked);
    }

    private void OnDestroy()
    {
        _characterData = null;
        _character = null;
    }
}
