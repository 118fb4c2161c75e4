// Stand-in for Unity's AudioSource (UnityEngine): keeps clip, volume and loop and whether it plays; a clip plays for its length, silently.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip _clip;
        [SerializeField]
        private float _volume = 1f;
        [SerializeField]
        private bool _loop;
        private bool _playing;
        private double _startedAt;

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        // Seconds into the clip.
        public float time
        {
            get
            {
                if (!isPlaying || _clip == null)
                {
                    return 0f;
                }
                double elapsed = Time.realtimeSinceStartupAsDouble - _startedAt;
                return (float)(_loop && _clip.length > 0f ? elapsed % _clip.length : elapsed);
            }
            set
            {
                _startedAt = Time.realtimeSinceStartupAsDouble - value;
            }
        }

        // Until Stop, or until a clip that does not loop has run its length.
        public bool isPlaying
        {
            get
            {
                if (!_playing || _clip == null)
                {
                    return false;
                }
                return _loop || Time.realtimeSinceStartupAsDouble - _startedAt < _clip.length;
            }
        }

        public void Play()
        {
            if (_clip == null || !isActiveAndEnabled)
            {
                return;
            }
            _playing = true;
            _startedAt = Time.realtimeSinceStartupAsDouble;
        }

        public void Stop()
        {
            _playing = false;
        }

        // A one-shot sound does not change what the source plays.
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}
