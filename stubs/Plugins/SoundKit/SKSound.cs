// Stand-in for prime31 SoundKit (SoundKit): one playing sound on its own AudioSource, which can loop, seek and stop.
using UnityEngine;

namespace SoundKit
{
    public class SKSound
    {
        private readonly AudioSource _audioSource;

        public SKSound(AudioSource audioSource)
        {
            _audioSource = audioSource;
        }

        public AudioSource audioSource { get { return _audioSource; } }

        /// <summary>Plays the clip once from its start at the given volume.</summary>
        public SKSound playSound(AudioClip clip, float volume)
        {
            _audioSource.clip = clip;
            _audioSource.volume = volume;
            _audioSource.loop = false;
            _audioSource.time = 0f;
            _audioSource.Play();
            return this;
        }

        public void setLoop(bool loop)
        {
            _audioSource.loop = loop;
        }

        public void setTime(float time)
        {
            _audioSource.time = time;
        }

        public void stop()
        {
            _audioSource.Stop();
        }
    }
}
