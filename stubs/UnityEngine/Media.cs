// Stand-in for Unity's legacy animation, sound, particles, GUITexture and RectTransform (Unity
// cannot run here): clips play over frame time without moving anything, sounds play for their
// length without a sound, particle systems only know whether they play, GUITexture keeps its
// colour and RectTransform its size.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    internal interface IFrameTicked { void Tick(float dt); }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture;
        public Rect pixelInset;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float time;
        public float speed = 1f;
        public bool enabled;
        public WrapMode wrapMode;
        public float length { get { return clip.length; } }
    }

    public class Animation : Behaviour, IEnumerable, IFrameTicked
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        Dictionary<string, AnimationState> m_States;
        bool m_AutoPlayed;

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_States != null) return m_States;
                m_States = new Dictionary<string, AnimationState>();
                foreach (var c in m_Animations.Concat(new[] { m_Clip }).Where(c => c != null)) AddClip(c, c.name);
                return m_States;
            }
        }

        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; if (value != null && !States.ContainsKey(value.name)) AddClip(value, value.name); } }
        public AnimationState this[string name] { get { return States.TryGetValue(name, out var s) ? s : null; } }
        public IEnumerator GetEnumerator() { return States.Values.ToList().GetEnumerator(); }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }
        public void AddClip(AnimationClip clip, string newName)
        {
            States[newName] = new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode };
        }

        public bool isPlaying { get { return States.Values.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }
        public bool Play() { return m_Clip != null && Play(m_Clip.name); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        /// <summary>
        /// The mode is ignored: every other state is stopped and rewound, in any layer, while
        /// Unity's StopSameLayer stops only states in the same layer.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            var state = this[animation];
            if (state == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (var s in States.Values) if (s != state) { s.enabled = false; s.time = 0f; }
            state.enabled = true;
            return true;
        }
        /// <summary>
        /// Switches at once with no blend, where Unity fades the new clip in and the others out
        /// over a time.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void Stop() { foreach (var s in States.Values) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; if (s != null) { s.enabled = false; s.time = 0f; } }
        /// <summary>
        /// An empty body that poses nothing, where Unity applies the current state of each clip.
        /// </summary>
        public void Sample() { }

        void IFrameTicked.Tick(float dt)
        {
            if (!m_AutoPlayed) { m_AutoPlayed = true; if (playAutomatically) Play(); }
            foreach (var s in States.Values.Where(s => s.enabled))
            {
                s.time += dt * s.speed;
                var mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                if (s.time >= 0f && s.time <= s.length) continue;
                // PingPong ends up with Once in the last branch and stops at the end, where Unity
                // plays the clip back and forth.
                if (mode == WrapMode.Loop) s.time = s.length > 0f ? Mathf.Repeat(s.time, s.length) : 0f;
                else if (mode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0f, s.length);
                else { s.enabled = false; s.time = 0f; }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length;

        // The length of a WAV file from its header; other bytes give a silent clip of no length.
        internal static AudioClip FromWav(byte[] wav)
        {
            var clip = new AudioClip();
            if (wav.Length >= 44 && wav[0] == 'R' && wav[8] == 'W')
            {
                int byteRate = BitConverter.ToInt32(wav, 28), dataSize = BitConverter.ToInt32(wav, 40);
                if (byteRate > 0) clip.length = (float)dataSize / byteRate;
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour, IFrameTicked
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float time;
        bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }
        public void Play() { if (clip == null) return; m_Playing = true; time = 0f; Host.Write("AudioSource: play " + clip.name); }
        public void Stop() { m_Playing = false; time = 0f; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) Host.Write("AudioSource: play " + clip.name + " at volume " + volumeScale); }

        void IFrameTicked.Tick(float dt)
        {
            if (!m_Playing) return;
            time += dt * pitch;
            if (time < clip.length) return;
            if (loop) time = 0f; else m_Playing = false;
        }
    }
}
