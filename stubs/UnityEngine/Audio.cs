// Stand-in for the game engine's audio (AudioSource, AudioClip): nothing is heard. Play writes
// `[Audio] <object> plays <clip>` (plus ` at pitch <p>` when not 1, and ` (muted)`), and isPlaying
// holds for one second of scaled time, a placeholder clip's length (for ever when looping). A clip is a
// placeholder: new AudioClip(name).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip _clip;
        public bool mute, loop;
        public float volume = 1f, pitch = 1f;
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _started;

        /// <summary>Another clip stops what is playing.</summary>
        public AudioClip clip
        {
            get => _clip;
            set { if (!ReferenceEquals(value, _clip)) _playing = false; _clip = value; }
        }

        public bool isPlaying => _playing && _clip != null && isActiveAndEnabled
                                 && (loop || Time.time - _started < 1f);

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (_clip == null) return;
            _playing = true;
            _started = Time.time;
            Console.WriteLine($"[Audio] {gameObject.name} plays {_clip.name}{(pitch != 1f ? FormattableString.Invariant($" at pitch {pitch:0.##}") : "")}{(mute ? " (muted)" : "")}");
        }

        public void Stop() => _playing = false;

        private void OnDisable() => _playing = false;
    }
}
