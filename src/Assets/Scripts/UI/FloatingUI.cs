/*
 * Moves a UI element from its starting anchored position to _destination while fading its
 * CanvasGroup alpha from the starting value to _alphaDestination over _duration unscaled seconds.
 * The start position and alpha are captured once, in Awake or lazily in Init, and every Stop
 * restores them, so each Play begins from the same state. Enabling the element auto-plays when
 * requested, and disabling it stops and resets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FloatingUI : MonoBehaviour
{
    #region Fields

    [SerializeField] private Vector2 _destination = Vector2.zero;
    [SerializeField] private float _alphaDestination;
    [SerializeField] private float _duration = 1f;

    [SerializeField] private Text _text;

    [SerializeField] private bool _autoPlay;
    [SerializeField] private bool _loop;

    private RectTransform _rectTransform;
    private Vector2 _startPosition = Vector2.zero;

    private float _alphaStart;

    private CanvasGroup _canvasGroup;

    private Coroutine _animationCoroutine;

    #endregion

    #region Public Methods

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();

        _rectTransform = GetComponent<RectTransform>();
        // Captured once; moving the element later does not change where each play starts, because
        // Stop and Init restore this position.
        _startPosition = _rectTransform.anchoredPosition;

        _alphaStart = _canvasGroup.alpha;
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
        // Disabling stops the coroutine and puts position and alpha back at their start values.
        Stop();
    }

    public Coroutine Play()
    {
        Stop();

        _animationCoroutine = StartCoroutine(Animate());

        return _animationCoroutine;
    }

    public Coroutine Play(string text)
    {
        // Play(text) stops and then calls Play, which stops again before starting; the value
        // returned is the coroutine that the inner Play stored.
        Stop();

        _text.text = text;

        Play();

        return _animationCoroutine;
    }

    public void Stop()
    {
        if(_animationCoroutine != null)
        {
            StopCoroutine(_animationCoroutine);
        }

        Init();
    }

    #endregion

    #region Private Methods

    private void Init()
    {
        // A null _rectTransform means Awake has not run yet, for example when Stop is called
        // before the object was first activated, so the start state is captured here instead.
        if(_rectTransform == null)
        {
            _canvasGroup = GetComponent<CanvasGroup>();

            _rectTransform = GetComponent<RectTransform>();
            _startPosition = _rectTransform.anchoredPosition;

            _alphaStart = _canvasGroup.alpha;
        }

        _rectTransform.anchoredPosition = _startPosition;
        _canvasGroup.alpha = _alphaStart;
    }

    private IEnumerator Animate()
    {
        Init();

        float time = _duration;
        while(time > 0)
        {
            // The factor time/_duration falls from 1 to 0, moving the element from start to
            // destination; with _duration 2 and 0.5s left, it is three quarters of the way there,
            // and alpha is three quarters of the way toward _alphaDestination.
            _rectTransform.anchoredPosition = Vector2.Lerp(_destination, _startPosition, (time / _duration));
            _canvasGroup.alpha = Mathf.Lerp(_alphaDestination, _alphaStart, (time / _duration));

            time -= Time.unscaledDeltaTime;

            yield return new WaitForEndOfFrame();
        }

        // Ends exactly on the target values, including when _duration is zero or negative and the
        // loop never runs.
        _rectTransform.anchoredPosition = _destination;
        _canvasGroup.alpha = _alphaDestination;

        if(_loop)
        {
            // Looping restarts through Play, whose Stop snaps the element back to its start before
            // the next pass.
            Play();
        }
    }

    #endregion
}
