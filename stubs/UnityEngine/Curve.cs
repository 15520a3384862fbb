// Stand-in for the game engine's API: AnimationCurve (Hermite interpolation with flat tangents, so
// each key eases in and out), Keyframe, WrapMode, and Random (System.Random, seeded
// from $GAME_SEED or a fixed seed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, PingPong = 4 }

    [Serializable]
    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public Keyframe(float time, float value) : this() { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> m_Keys = new List<Keyframe>();
        public WrapMode postWrapMode { get; set; }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set { m_Keys = new List<Keyframe>(value ?? new Keyframe[0]); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }
        }

        public int length => m_Keys.Count;

        public int AddKey(Keyframe key)
        {
            var i = m_Keys.FindIndex(k => k.time >= key.time);
            if (i >= 0 && m_Keys[i].time == key.time) return -1;
            if (i < 0) i = m_Keys.Count;
            m_Keys.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0;
            Keyframe first = m_Keys[0], last = m_Keys[m_Keys.Count - 1];
            var span = last.time - first.time;
            if (time > last.time && span > 0)
            {
                if (postWrapMode == WrapMode.PingPong) time = first.time + Mathf.PingPong(time - first.time, span);
            }
            if (time <= first.time) return first.value;
            if (time >= last.time) return last.value;
            var i = m_Keys.FindIndex(k => k.time > time);
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            var t = (time - k0.time) / (k1.time - k0.time);
            float t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * k0.value + (-2 * t3 + 3 * t2) * k1.value;
        }
    }

    public static class Random
    {
        private static System.Random rng;
        private static System.Random Rng => rng ??= new System.Random(int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out var s) ? s : 12345);

        public static float value => (float)Rng.NextDouble();
        public static float Range(float min, float max) => min + (float)Rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max > min ? Rng.Next(min, max) : min;
        internal static void Reset() => rng = null;
    }
}
