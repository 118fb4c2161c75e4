/*
 * Moves the multi-buy mode to its next state on press and shows a sprite for the current mode.
 * Start subscribes to the service's state-change event, caches the Image and Button, then paints
 * once; any state other than x1 gets the max sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiBuyButton : MonoBehaviour
{
    [SerializeField] Sprite _x1Sprite = null;
    [SerializeField] Sprite _maxSprite = null;

    Image _image = null;
    Button _button = null;

    private void Start()
    {
        MultiBuyService.instance.OnMultiBuyStateChanged += UpdateImage;
        _image = GetComponent<Image>();
        _button = GetComponent<Button>();
        UpdateImage();
    }

    public void OnButtonPressed()
    {
        MultiBuyService.instance.Next();
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.openMenu.asset);
    }

    void UpdateImage()
    {
        _image.sprite = MultiBuyService.instance.multiBuyState == MultiBuyState.x1 ? _x1Sprite : _maxSprite;
    }

    public void Show(bool show)
    {
        _button.interactable = show;
        // A zero duration makes the alpha change instant, and hiding also turns off clicks.
        _image.CrossFadeAlpha(show ? 1 : 0, 0, true);
    }
}
