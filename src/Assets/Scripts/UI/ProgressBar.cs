/*
 * Sizes an Image's RectTransform to show progress from 0 to 1. Width scales from the size captured
 * in Awake, and the height can optionally shrink at low values. Awake must run before progress is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    [Tooltip("Make sure this Image is at the width it should be at when representing 100%")]
    [SerializeField]
    private Image progressBar;

    [Range(0f, 1f)]
    [SerializeField]
    private float _minProgressValue = 0;

    [SerializeField]
    private float _shrinkFactor = 0;

    [SerializeField]
    private bool _verticalShrink = false;

    /// <summary>
    /// Nullable so that the first assignment always applies, even when the value equals the default
    /// 0.
    /// </summary>
    private float? _progress;
    public float progress
    {
        get
        {
            return _progress ?? 0;
        }
        set
        {
            // The raw value is compared with the stored, clamped value, so setting 1.5 twice
            // stores 1 and re-applies the size both times.
            if(_progress != null && _progress == value)
            {
                return;
            }

            _progress = Mathf.Clamp01(value);
            // With a captured width of 200 and progress 0.25, the bar becomes 50 wide. The height
            // is then reset to full before any shrink.
            _progressBarRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _width * _progress.Value);
            _progressBarRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _height);

            // At or below the minimum with vertical shrink enabled, the height becomes height
            // times (progress plus shrinkFactor): 20 × (0.1 + 0.5) = 12.
            if(_progress != null && _progress <= _minProgressValue && _verticalShrink)
            {
                _progressBarRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _height * (_progress.Value + _shrinkFactor));
            }
            
        }
    }

    protected RectTransform _progressBarRect;
    protected float _width;
    protected float _height;

    protected void Awake()
    {
        if (progressBar == null)
        {
            throw new System.Exception("progressBar Image must be set in the inspector");
        }
        _progressBarRect = progressBar.GetComponent<RectTransform>();
        // The size is captured once, so the Image must be at its full size when Awake runs; later
        // rect changes are not picked up.
        _width = _progressBarRect.rect.width;
        _height = _progressBarRect.rect.height;
    }
}
