/*
 * Pulses a transform's scale: an optional start delay, then _pulseCount cycles of growing to
 * _maxScale, holding, shrinking back and pausing, then either a delay and a restart or a stop.
 * Only one coroutine is tracked, and Play calls Stop first, which resets the scale to the value
 * read in Awake. isPlaying is set when the coroutine begins and cleared by Stop, which also runs
 * on disable. Timing uses unscaled delta time, so pulses continue while Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class PulseUI : MonoBehaviour
{
    #region Fields

    [SerializeField] private float _growDuration = 1f;
    [SerializeField] private float _waitDuration = 1f;
    [SerializeField] private float _shrinkDuration = 1f;
    [SerializeField] private int _pulseCount = 1;
    [SerializeField] private float _intermediateDelay = 0;
    [SerializeField] private float _delay;
    [SerializeField] private float _maxScale = 1f;

    [SerializeField] private bool _autoPlay;
    [SerializeField] private bool _loop;
    [SerializeField] private bool _waitOnStart;

    private float _normalSize;

    private Coroutine _animationCoroutine;

    bool _isPlaying;

    #endregion

    #region Public Methods

    public bool isPlaying
    {
        get
        {
            return _isPlaying;
        }
    }

    private void Awake()
    {
        _normalSize = transform.localScale.x;
    }

    private void OnEnable()
    {
        if(_autoPlay)
        {
            Play();
        }
    }

    private void OnDisable()
    {
        Stop();
    }

    public Coroutine Play()
    {
        // Stop clears isPlaying and resets the scale, and StartCoroutine then runs Animate
        // immediately up to its first yield.
        Stop();

        _animationCoroutine = StartCoroutine(Animate());

        return _animationCoroutine;
    }

    public void Stop()
    {
        _isPlaying = false;

        if(_animationCoroutine != null)
        {
            StopCoroutine(_animationCoroutine);
        }

        transform.localScale = (Vector3.one) * _normalSize;
    }

    #endregion

    #region Private Methods

    private IEnumerator Animate()
    {
        _isPlaying = true;

        transform.localScale = (Vector3.one) * _normalSize;

        float time = 0f;
        // With _waitOnStart set, the _delay wait comes before the first pulse; combined with
        // _loop, _delay then elapses both at the end of a cycle and again at the start of the
        // restarted one.
        if(_waitOnStart)
        {
            time = _delay;
            while(time > 0)
            {
                time -= Time.unscaledDeltaTime;

                yield return new WaitForEndOfFrame();
            }
        }

        // A _pulseCount of 0 or less skips all pulses; for example, 2 pulses with a 1s grow, 1s
        // hold, 1s shrink and 0.5s intermediate delay last 7s before any loop delay.
        for(int i = 0; i < _pulseCount; ++i)
        {
            time = _growDuration;
            while(time > 0)
            {
                // The factor falls from 1 to 0, so the scale goes from _normalSize up to
                // _maxScale; the shrink loop below mirrors this.
                transform.localScale = (Vector3.one) * Mathf.Lerp(_maxScale, _normalSize, time / _growDuration);
                time -= Time.unscaledDeltaTime;

                yield return new WaitForEndOfFrame();
            }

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
                transform.localScale = (Vector3.one) * Mathf.Lerp(_normalSize, _maxScale, time / _shrinkDuration);
                time -= Time.unscaledDeltaTime;

                yield return new WaitForEndOfFrame();
            }

            transform.localScale = (Vector3.one) * _normalSize;

            // The intermediate pause follows every pulse, including the last.
            time = _intermediateDelay;
            while(time > 0)
            {
                time -= Time.unscaledDeltaTime;

                yield return new WaitForEndOfFrame();
            }
        }

        if(_loop)
        {
            time = _delay;

            while(time > 0)
            {
                time -= Time.unscaledDeltaTime;

                yield return new WaitForEndOfFrame();
            }

            // Restarting through Play stops this coroutine and starts a fresh one from the resting
            // scale.
            Play();
        }
        else
        {
            // Without _loop, Stop clears isPlaying and leaves the transform at its resting scale.
            Stop();
        }
    }

    #endregion
}
