using System.Collections;
using System.Collections.Generic;
using SoltaVex;
using SoundKit;
using UnityEngine;

/// <summary>
/// Plays the game's audio: background music, stingers (short musical pieces that hold the music back while they
/// play), one-shot sound effects and sounds that the caller controls. Music follows the user's music setting and
/// sound effects the sfx setting (<see cref="UserData.musicOn"/>, <see cref="UserData.sfxOn"/>).
/// </summary>
public class AudioController : Singleton<AudioController>
{
    /// <summary>
    /// Hosts the audio sources and runs the fades.
    /// </summary>
    private class AudioControllerBehaviour : MonoBehaviour
    {
    }

    #region Fields
    private AudioControllerBehaviour _host;
    private AudioSource _musicSource;
    private AudioSource _stingerSource;
    private AudioSource _effectsSource;

    private readonly List<SKSound> _sounds = new List<SKSound>();

    private float _musicVolume = 1f;
    private float _musicFade = 1f;
    private Coroutine _stingerCoroutine;

    private UserData _userData;
    #endregion

    #region Music
    /// <summary>
    /// Loops the clip as background music. Playing the clip that already plays only changes its volume.
    /// </summary>
    public void PlayBackgroundMusic(AudioClip clip, float volume = 1f)
    {
        if (clip == null)
        {
            return;
        }

        Prepare();

        _musicVolume = volume;

        if (_musicSource.clip != clip || !_musicSource.isPlaying)
        {
            _musicSource.clip = clip;
            _musicSource.loop = true;
            _musicSource.Play();
        }

        UpdateMusicVolume();
    }

    public void StopBackgroundMusic()
    {
        Prepare();

        _musicSource.Stop();
        _musicSource.clip = null;
    }

    /// <summary>
    /// Plays a stinger over the background music: the music fades out, the stinger plays, and after it (and the
    /// delay) the music fades back in.
    /// </summary>
    /// <param name="clip">The stinger</param>
    /// <param name="volume">Volume of the stinger</param>
    /// <param name="musicFadeOutSeconds">Seconds the music takes to fade out before the stinger</param>
    /// <param name="musicResumeDelaySeconds">Seconds of silence between the end of the stinger and the music's return</param>
    /// <param name="musicFadeInSeconds">Seconds the music takes to fade back in</param>
    public void PlayStinger(AudioClip clip, float volume = 1f, float musicFadeOutSeconds = 0f, float musicResumeDelaySeconds = 0f, float musicFadeInSeconds = 0f)
    {
        if (clip == null)
        {
            return;
        }

        Prepare();

        if (_stingerCoroutine != null)
        {
            _host.StopCoroutine(_stingerCoroutine);
            _stingerSource.Stop();
        }

        _stingerCoroutine = _host.StartCoroutine(StingerSequence(clip, volume, musicFadeOutSeconds, musicResumeDelaySeconds, musicFadeInSeconds));
    }

    private IEnumerator StingerSequence(AudioClip clip, float volume, float fadeOutSeconds, float resumeDelaySeconds, float fadeInSeconds)
    {
        yield return FadeMusic(0f, fadeOutSeconds);

        _stingerSource.clip = clip;
        _stingerSource.volume = IsMusicOn() ? volume : 0f;
        _stingerSource.loop = false;
        _stingerSource.Play();

        yield return new WaitForSecondsRealtime(clip.length + resumeDelaySeconds);

        _stingerSource.Stop();

        yield return FadeMusic(1f, fadeInSeconds);

        _stingerCoroutine = null;
    }

    private IEnumerator FadeMusic(float target, float seconds)
    {
        float start = _musicFade;
        float elapsed = 0f;

        while (elapsed < seconds)
        {
            elapsed += Time.unscaledDeltaTime;
            _musicFade = Mathf.Lerp(start, target, Mathf.Clamp01(elapsed / seconds));
            UpdateMusicVolume();
            yield return null;
        }

        _musicFade = target;
        UpdateMusicVolume();
    }

    private void UpdateMusicVolume()
    {
        _musicSource.volume = IsMusicOn() ? _musicVolume * _musicFade : 0f;
    }
    #endregion

    #region Sound Effects
    /// <summary>
    /// Plays a sound effect once.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volume = 1f)
    {
        if (clip == null)
        {
            return;
        }

        Prepare();

        if (IsSfxOn())
        {
            _effectsSource.PlayOneShot(clip, volume);
        }
    }

    /// <summary>
    /// Plays a sound on its own source and hands it to the caller, who may loop, seek or stop it.
    /// </summary>
    public SKSound PlaySound(AudioClip clip, float volume = 1f)
    {
        Prepare();

        SKSound sound = GetFreeSound();

        if (clip == null)
        {
            sound.stop();
            return sound;
        }

        sound.playSound(clip, IsSfxOn() ? volume : 0f);

        return sound;
    }

    private SKSound GetFreeSound()
    {
        foreach (SKSound sound in _sounds)
        {
            if (!sound.audioSource.isPlaying)
            {
                return sound;
            }
        }

        SKSound newSound = new SKSound(_host.gameObject.AddComponent<AudioSource>());
        _sounds.Add(newSound);

        return newSound;
    }
    #endregion

    #region User Settings
    /// <summary>
    /// Creates the audio sources once, and follows the settings of the current user.
    /// </summary>
    private void Prepare()
    {
        if (_host == null)
        {
            GameObject root = new GameObject("AudioController");
            UnityEngine.Object.DontDestroyOnLoad(root);

            _host = root.AddComponent<AudioControllerBehaviour>();
            _musicSource = root.AddComponent<AudioSource>();
            _stingerSource = root.AddComponent<AudioSource>();
            _effectsSource = root.AddComponent<AudioSource>();

            _sounds.Clear();
            _stingerCoroutine = null;
            _musicFade = 1f;
        }

        UserData userData = GetUserData();
        if (userData != _userData)
        {
            if (_userData != null)
            {
                _userData.onMusicChanged -= HandleMusicChanged;
            }

            _userData = userData;

            if (_userData != null)
            {
                _userData.onMusicChanged += HandleMusicChanged;
            }
        }
    }

    private void HandleMusicChanged(bool isOn)
    {
        UpdateMusicVolume();

        if (!isOn && _stingerSource.isPlaying)
        {
            _stingerSource.volume = 0f;
        }
    }

    private bool IsMusicOn()
    {
        return _userData == null || _userData.musicOn;
    }

    private bool IsSfxOn()
    {
        return _userData == null || _userData.sfxOn;
    }

    private static UserData GetUserData()
    {
        if (BaseGameController.instance == null)
        {
            return null;
        }

        return UserData.current;
    }
    #endregion
}
