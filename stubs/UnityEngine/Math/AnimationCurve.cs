// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe (UnityEngine.CoreModule): keys evaluated as Hermite segments, clamped at the ends.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] m_Curve;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
            m_Curve = new Keyframe[0];
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Curve.Clone(); }
            set
            {
                m_Curve = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length => m_Curve.Length;

        // Straight line between two points (tangents equal to the slope).
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        /// <summary>
        /// Clamps to the end keys with no pre- or post-wrap modes and has no tangent weights;
        /// Unity's curve applies its wrap modes and weighted tangents.
        /// </summary>
        public float Evaluate(float time)
        {
            Keyframe[] k = m_Curve;
            if (k == null || k.Length == 0)
            {
                return 0f;
            }
            if (time <= k[0].time)
            {
                return k[0].value;
            }
            if (time >= k[k.Length - 1].time)
            {
                return k[k.Length - 1].value;
            }
            int i = 1;
            while (k[i].time < time)
            {
                i++;
            }
            Keyframe a = k[i - 1];
            Keyframe b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value;
            }
            float t = (time - a.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value
                + (t3 - 2f * t2 + t) * a.outTangent * dt
                + (-2f * t3 + 3f * t2) * b.value
                + (t3 - t2) * b.inTangent * dt;
        }
    }
}
