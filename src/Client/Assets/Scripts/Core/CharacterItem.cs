/*
 * Exposes the parts of a character view that are assigned in the Inspector as read-only
 * properties. These are the character image, a speech bubble, an event speech bubble with its
 * image, and two notification sprites.
 */
using SoltaVex;
using UnityEngine;
using UnityEngine.UI;

public class CharacterItem : MonoBehaviour
{
    [SerializeField] private Image _characterSprite;
    [SerializeField] private GameObject _speechBubble;
    [SerializeField] private GameObject _characterEventSpeechBubble;
    [SerializeField] private Image _characterEventSpeechBubbleImage;
    [SerializeField] private Sprite _bossNotificationImage;
    [SerializeField] private Sprite _characterNotificationImage;

    public Image characterSprite { get { return _characterSprite; } }
    public GameObject speechBubble { get { return _speechBubble; } }
    public GameObject characterEventSpeechBubble { get { return _characterEventSpeechBubble; } }
    public Image characterEventSpeechBubbleImage { get { return _characterEventSpeechBubbleImage; } }
    public Sprite bossNotificationImage { get { return _bossNotificationImage; } }
    public Sprite characterNotificationImage { get { return _characterNotificationImage; } }
}
