// Stand-in for Unity's AudioSource and AudioClip: playing state and a play position that advances with frames
// (stopping at the clip's end unless looping). Leaves out sound output, 3D sound, mixers and sample data.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        private bool _playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }

        public bool isPlaying => _playing;

        public void Play()
        {
            time = 0f;
            Resume();
        }

        public void Pause()
        {
            _playing = false;
            StandIn.PlayingAudio.Remove(this);
        }

        public void Stop()
        {
            Pause();
            time = 0f;
        }

        private void Resume()
        {
            if (clip != null && !_playing)
            {
                _playing = true;
                StandIn.PlayingAudio.Add(this);
            }
        }

        internal void Advance(float seconds)
        {
            if (Destroyed || clip == null)
            {
                Stop();
                return;
            }
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return;
            }
            time += seconds * pitch;
            if (time >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    time %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
