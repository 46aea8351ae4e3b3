// Stand-in for Unity's UnityEngine.Gradient, GradientColorKey and GradientAlphaKey: colour and alpha keys blended linearly.
using System;

namespace UnityEngine {
    public struct GradientColorKey {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = Sorted(value, k => k.time); }
        }

        public GradientAlphaKey[] alphaKeys {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = Sorted(value, k => k.time); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>
        /// This stub has no mode or key limit and always blends linearly between keys, as Unity's
        /// default Blend mode does; Unity also offers a Fixed mode and holds at most eight keys of
        /// each kind.
        /// </summary>
        public Color Evaluate(float time) {
            Color c = Color.white;
            float a = 1f;
            int n = m_ColorKeys.Length;
            if (n > 0) {
                int i = Segment(n, j => m_ColorKeys[j].time, time);
                if (i < 0) c = m_ColorKeys[0].color;
                else if (i >= n - 1) c = m_ColorKeys[n - 1].color;
                else c = Color.LerpUnclamped(m_ColorKeys[i].color, m_ColorKeys[i + 1].color, Fraction(m_ColorKeys[i].time, m_ColorKeys[i + 1].time, time));
            }
            n = m_AlphaKeys.Length;
            if (n > 0) {
                int i = Segment(n, j => m_AlphaKeys[j].time, time);
                if (i < 0) a = m_AlphaKeys[0].alpha;
                else if (i >= n - 1) a = m_AlphaKeys[n - 1].alpha;
                else a = Mathf.LerpUnclamped(m_AlphaKeys[i].alpha, m_AlphaKeys[i + 1].alpha, Fraction(m_AlphaKeys[i].time, m_AlphaKeys[i + 1].time, time));
            }
            return new Color(c.r, c.g, c.b, a);
        }

        // Index of the last key at or before time; -1 before the first key.
        static int Segment(int count, Func<int, float> timeOf, float time) {
            int i = -1;
            while (i + 1 < count && timeOf(i + 1) <= time) i++;
            return i;
        }

        static float Fraction(float t0, float t1, float time) {
            return t1 > t0 ? Mathf.Clamp01((time - t0) / (t1 - t0)) : 1f;
        }

        static T[] Sorted<T>(T[] keys, Func<T, float> timeOf) {
            var copy = keys == null ? new T[0] : (T[])keys.Clone();
            var indices = new int[copy.Length];
            for (int i = 0; i < indices.Length; i++) indices[i] = i;
            Array.Sort(indices, (p, q) => {
                int cmp = timeOf(copy[p]).CompareTo(timeOf(copy[q]));
                return cmp != 0 ? cmp : p.CompareTo(q);
            });
            var result = new T[copy.Length];
            for (int i = 0; i < indices.Length; i++) result[i] = copy[indices[i]];
            return result;
        }
    }
}
