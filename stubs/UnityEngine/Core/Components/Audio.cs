// Stand-ins for UnityEngine.AudioSource and ParticleSystem: state only (playing or not, the values set); no sound, no particles.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private AudioClip _clip;
        private bool _playing;
        private bool _loop;
        private bool _mute;
        private float _time;
        private float _volume = 1f;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }

        public bool isPlaying { get { return _playing; } }

        public bool loop { get { return _loop; } set { _loop = value; } }

        public bool mute { get { return _mute; } set { _mute = value; } }

        public float time { get { return _time; } set { _time = value; } }

        public float volume { get { return _volume; } set { _volume = value < 0f ? 0f : value > 1f ? 1f : value; } }

        public void Play()
        {
            if (_clip == null) return;
            _playing = true;
        }

        public void Pause() { _playing = false; }

        public void Stop()
        {
            _playing = false;
            _time = 0f;
        }

        /// <summary>
        /// This method is empty in this stub, so isPlaying is not set. In Unity the clip sounds and
        /// isPlaying reads true while it plays.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public sealed class ParticleSystem : Component
    {
        private float _startLifetime = 5f;

        public float startLifetime { get { return _startLifetime; } set { _startLifetime = value; } }

        public void Play() { }

        public void Stop() { }
    }
}
