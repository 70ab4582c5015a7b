// Stand-ins for Unity's animation and sound types (the Unity engine is not here): they keep their
// state and timing and play nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public float length = 1;
        public WrapMode wrapMode;
    }

    [Serializable]
    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public float speed = 1, time;
        public bool enabled;
        public WrapMode wrapMode;
        public float length { get { return clip.length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] List<AnimationState> states = new List<AnimationState>();
        AnimationState playing;
        float startTime;
        public AnimationClip clip;
        public WrapMode wrapMode;

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip.wrapMode });
        }
        public void RemoveClip(string name) { states.RemoveAll(s => s.name == name); }
        public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = this[name];
            if (s == null) { if (clip != null && clip.name == name) { AddClip(clip, name); s = this[name]; } else return false; }
            playing = s; s.enabled = true; s.time = 0; startTime = Time.time;
            return true;
        }
        /// <summary>
        /// fadeLength is ignored and the named state starts at once with no blend, whereas Unity
        /// fades the animation weights over fadeLength seconds.
        /// </summary>
        public void CrossFade(string name, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(name, mode); }
        public void Stop() { if (playing != null) playing.enabled = false; playing = null; }
        public void Stop(string name) { if (playing != null && playing.name == name) Stop(); }
        public bool isPlaying { get { return playing != null && IsPlaying(playing.name); } }
        public bool IsPlaying(string name)
        {
            if (playing == null || playing.name != name) return false;
            var mode = playing.wrapMode == WrapMode.Default ? wrapMode : playing.wrapMode;
            return mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever || Time.time - startTime < playing.length / Mathf.Max(playing.speed, 1e-3f);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / Math.Max(frequency, 1) };
        }
    }

    public class AudioSource : Behaviour
    {
        float startTime = -1;
        public AudioClip clip;
        public float pitch = 1;
        public bool loop;
        /// <summary>
        /// Timing here uses only the clip's length, so pitch has no effect on when isPlaying turns
        /// false, unlike Unity, where pitch changes the playback speed.
        /// </summary>
        public bool isPlaying { get { return clip != null && startTime >= 0 && (loop || Time.time - startTime < clip.length); } }
        public void Play() { startTime = Time.time; }
        public void Stop() { startTime = -1; }
        /// <summary>
        /// Empty in this stub, so nothing is tracked or timed, unlike Unity, which plays the clip
        /// once at volumeScale alongside the source's own clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1;
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        /// <summary>Hermite interpolation between the keys, clamped at the ends.</summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            if (t >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 0;
            while (t > keys[i + 1].time) i++;
            Keyframe a = keys[i], b = keys[i + 1];
            float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) { var k = (v1 - v0) / (t1 - t0); return new AnimationCurve(new Keyframe(t0, v0, 0, k), new Keyframe(t1, v1, k, 0)); }
    }
}
