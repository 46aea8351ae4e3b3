// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: cubic Hermite curve through keys, clamped outside the key range.
using System.Collections.Generic;

namespace UnityEngine {
    public struct Keyframe {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent) {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    public class AnimationCurve {
        readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys {
            get { return m_Keys.ToArray(); }
            set {
                m_Keys.Clear();
                if (value != null) {
                    foreach (var k in value) InsertSorted(k);
                }
            }
        }

        int InsertSorted(Keyframe key) {
            int i = m_Keys.Count;
            while (i > 0 && m_Keys[i - 1].time > key.time) i--;
            m_Keys.Insert(i, key);
            return i;
        }

        /// <summary>
        /// This stub has no wrap modes or key weights: outside the keys it always returns the end
        /// key's value and between keys it uses plain Hermite segments, whereas Unity honours
        /// preWrapMode, postWrapMode and weighted tangents.
        /// </summary>
        public float Evaluate(float time) {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int lo = 0, hi = n - 1;
            while (hi - lo > 1) {
                int mid = (lo + hi) / 2;
                if (m_Keys[mid].time <= time) lo = mid; else hi = mid;
            }
            Keyframe k0 = m_Keys[lo], k1 = m_Keys[hi];
            float dt = k1.time - k0.time;
            if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
