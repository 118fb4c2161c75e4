/*
 * Scales the event system's drag threshold with screen DPI, so a drag needs about the same
 * physical distance across devices.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AdaptiveEventSystemDragThreshold : MonoBehaviour
{
    [SerializeField]
    private EventSystem _eventSystem;
    [SerializeField]
    private int _referenceDPI = 100;
    [SerializeField]
    private float _referencePixelDrag = 8f;
    public AdaptiveEventSystemDragThreshold()
    {
    }
    private void Awake()
    {
        this.UpdatePixelDrag((float)Screen.dpi);
    }
    public void UpdatePixelDrag(float screenDpi)
    {
        // At 300 DPI with the defaults, 300 / 100 * 8 gives 24 pixels; a reported DPI of 0 gives a
        // threshold of 0.
        this._eventSystem.pixelDragThreshold = Mathf.RoundToInt(screenDpi / (float)this._referenceDPI * this._referencePixelDrag);
    }
}
