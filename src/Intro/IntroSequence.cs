/*
 * Plays a series of intro steps, each an IntroSequenceData loaded by resource reference, with a
 * Next button between them. BeginSequence starts at the first step. Each step creates its prefab,
 * handles background music, stops the previous tap sound, places the Next button and plays its own
 * tap sound. The button appears only after a delay. Next, or Escape while the button is visible,
 * unloads the current step and plays the following one, or sets isFinished after the last. The
 * object is kept across scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ResourcesReferenceIntroSequenceData : ResourcesReference<IntroSequenceData> {}

public class IntroSequence : MonoBehaviour
{
  [SerializeField] private GameObject _nextButtonContainer;
  [SerializeField] private RectTransform _nextButtonTransform;
  [SerializeField] private Transform _sequenceContainer;
  [SerializeField, WeakReference] private ResourcesReferenceIntroSequenceData[] _sequenceClips;
  [SerializeField] private float _showNextButtonTime = 1f;
  [SerializeField, WeakReference] private ResourcesReferenceAudioClip _continueButtonSound;
  [SerializeField, Range(0f, 1f)] private float _continueButtonVolume = 1f;

  /// <summary>
  /// The step now on screen; null between unloading one step and playing the next.
  /// </summary>
  [NonSerialized] private ResourcesReferenceIntroSequenceData _currentSequenceData;
  /// <summary>
  /// The previous step's tap sound, passed to the next Execute so it can be stopped if still
  /// playing.
  /// </summary>
  private SoundKit.SKSound _lastSound = null;

  private int _sequenceIndex = 0;
  private bool _isFinished = false;

  public bool isFinished { get { return _isFinished; } }

  private void Awake() 
  {
    DontDestroyOnLoad(gameObject);
    
    Button button = _nextButtonContainer.GetComponentInChildren<Button>();
    if (button != null) { button.onClick.AddListener(OnNextButtonClicked); }

    _nextButtonContainer.SetActive(false);
  }

  public void BeginSequence()
  {
    _sequenceIndex = 0;
    PlayNextSequence();
  }

  private void OnNextButtonClicked() 
  {
    UnloadCurrentSequence();
    
    // _sequenceIndex already points past the step just played: with 3 clips, after clip 2 plays
    // the index is 3, so the next click sets the finished flag.
    if (_sequenceIndex < _sequenceClips.Length) {
      PlayNextSequence();
    }
    else {
      _isFinished = true;
    }

    // The continue sound also plays on the click that finishes the sequence.
    AudioController.instance.PlaySound(_continueButtonSound.asset, _continueButtonVolume);
  }

  private void Update()
  {
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      // Escape acts as Next only once the button is visible, so the show delay can't be skipped.
      if(_nextButtonContainer.activeSelf) 
      {
        OnNextButtonClicked();
      }
    }
  }

  private void PlayNextSequence()
  {
    if (_sequenceIndex < _sequenceClips.Length) {
      _currentSequenceData = _sequenceClips[_sequenceIndex];
      
      SoundKit.SKSound lastSound = _currentSequenceData.asset.Execute(_lastSound, _sequenceContainer, _nextButtonTransform);
      _lastSound = lastSound;

      // Each step hides the button and shows it again after _showNextButtonTime seconds.
      _nextButtonContainer.SetActive(false);
      StartCoroutine(ActivateNextButton());

      _sequenceIndex++;
    }
  }

  private void UnloadCurrentSequence()
  {
    if (_currentSequenceData != null) {
      // The step's instance is destroyed, then its loaded asset reference is released, then Unity
      // is asked to free assets no longer used.
      _currentSequenceData.asset.Unload();
      _currentSequenceData.Unload();
      Resources.UnloadUnusedAssets();
    }

    _currentSequenceData = null;
  }

  private IEnumerator ActivateNextButton()
  {
    yield return new WaitForSeconds(_showNextButtonTime);
    _nextButtonContainer.SetActive(true);
  }
}

[CreateAssetMenu(menuName = "Intro/Intro Sequence Data")]
public class IntroSequenceData : ScriptableObject
{
  /// <summary>
  /// Decides what happens to background music when a step starts.
  /// </summary>
  enum TapAction 
  { 
    StopBG = 0,
    ContinueBG = 1,
    PlayNewBG = 2
  }

  [SerializeField, WeakReference] private ResourcesReferencePrefab _prefab;
  [SerializeField] private TapAction _tapAction;
  [SerializeField, WeakReference] private ResourcesReferenceAudioClip _bgAudio;
  [SerializeField, WeakReference] private ResourcesReferenceAudioClip _tapAudio;

  [NonSerialized] private GameObject _gameObject;

  [SerializeField] private Vector2 _nextButtonPosition = Vector2.zero;

  [SerializeField, Range(0f, 1f)] private float _bgVolume = 1f;
  [SerializeField, Range(0f, 1f)] private float _tapVolume = 1f;

  public SoundKit.SKSound Execute(SoundKit.SKSound currentTapSound, Transform prefabParent, RectTransform nextButton)
  {
    // A new instance is created on every Execute; SetParent with false keeps the prefab's local
    // position, rotation and scale under the container.
    _gameObject = GameObject.Instantiate(_prefab.asset);
    _gameObject.transform.SetParent(prefabParent, false);
    
    switch (_tapAction) {
      case TapAction.StopBG :
        AudioController.instance.StopBackgroundMusic();
        break;
      case TapAction.ContinueBG :
        break;
      case TapAction.PlayNewBG :
        if (_bgAudio != null && _bgAudio.asset != null) {
          AudioController.instance.PlayBackgroundMusic(_bgAudio.asset, _bgVolume);
        }
        break;
    }
    
    // Stops the previous step's tap sound so two tap sounds never overlap.
    if (currentTapSound != null && currentTapSound.audioSource.isPlaying) {
      currentTapSound.stop();
    }
    
    nextButton.anchoredPosition = _nextButtonPosition;
    
    // Returns null when the step has no tap audio, so the next step has nothing to stop.
    if (_tapAudio != null && _tapAudio.asset != null) {
      return AudioController.instance.PlaySound(_tapAudio.asset, _tapVolume);
    }
    
    return null;
  }

  public void Unload()
  {
    if (_gameObject != null) {
      Destroy(_gameObject);
    }

    _gameObject = null;
  }
}
