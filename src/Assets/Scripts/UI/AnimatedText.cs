/*
 * Scales a UI Text up, holds it, scales it back down and waits, optionally repeating, all driven
 * by a single coroutine that Animate restarts on each call. Durations count down with unscaled
 * delta time once per frame, so the effect still runs while Time.timeScale is zero. The resting
 * scale is read from the x axis in Awake, and every step writes one value to all three axes, so a
 * non-uniform starting scale ends up uniform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedText : MonoBehaviour
{
    #region Fields

    [SerializeField] private float _growDuration = 1f;
    [SerializeField] private float _waitDuration = 1f;
    [SerializeField] private float _shrinkDuration = 1f;
    [SerializeField] private float _delay;
    [SerializeField] private float _maxScale = 1f;

    [SerializeField] private bool _playOnAwake;
    [SerializeField] private bool _loop;

    private float _normalSize;

    private Text _text;

    private Coroutine _animationCoroutine;

    #endregion

    #region Public Methods

    private void Awake()
    {
        _text = GetComponent<Text>();
        _normalSize = transform.localScale.x;

        if(_playOnAwake)
        {
            Animate();
        }
    }

    /// <summary>
    /// Sets the text, then returns the running coroutine when animating, or null when animate is
    /// false.
    /// </summary>
    public Coroutine UpdateText(string text, bool animate = true)
    {
        _text.text = text;

        if(animate)
        {
            return Animate();
        }

        return null;
    }

    public Coroutine Animate()
    {
        // Stopping the previous run first makes a new call restart from the resting scale instead
        // of running two animations on the same transform.
        if(_animationCoroutine != null)
        {
            StopCoroutine(_animationCoroutine);
        }

        _animationCoroutine = StartCoroutine(AnimateText());

        return _animationCoroutine;
    }

    #endregion

    #region Private Methods

    private IEnumerator AnimateText()
    {
        transform.localScale = (Vector3.one) * _normalSize;

        float time = _growDuration;
        while(time > 0)
        {
            // time counts down from _growDuration, so the lerp factor falls from 1 to 0 and the
            // scale rises from _normalSize to _maxScale; with a normal size of 1, a max of 1.5 and
            // 0.25s left of 1s, the scale is 1.375.
            transform.localScale = (Vector3.one) * Mathf.Lerp(_maxScale, _normalSize, time / _growDuration);
            time -= Time.unscaledDeltaTime;

            yield return new WaitForEndOfFrame();
        }

        // Snaps to the exact peak, since the last loop step can stop short of it; a zero or
        // negative duration skips the loop and its division entirely.
        transform.localScale = (Vector3.one) * _maxScale;

        time = _waitDuration;
        while(time > 0)
        {
            time -= Time.unscaledDeltaTime;

            yield return new WaitForEndOfFrame();
        }

        time = _shrinkDuration;
        while(time > 0)
        {
            // The reversed lerp shrinks the scale from _maxScale back to _normalSize as time runs
            // out.
            transform.localScale = (Vector3.one) * Mathf.Lerp(_normalSize, _maxScale, time / _shrinkDuration);
            time -= Time.unscaledDeltaTime;

            yield return new WaitForEndOfFrame();
        }

        transform.localScale = (Vector3.one) * _normalSize;

        time = _delay;
        while(time > 0)
        {
            time -= Time.unscaledDeltaTime;

            yield return new WaitForEndOfFrame();
        }

        if(_loop)
        {
            // Restarts through Animate, which stores the new run in _animationCoroutine; without
            // _loop the coroutine simply ends at the resting scale.
            Animate();
        }
    }

    #endregion
}
