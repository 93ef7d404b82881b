// Stand-in for UnityEngine.AnimationCurve and UnityEngine.Keyframe (Unity engine): Evaluate interpolates between
// the keys as a cubic Hermite spline with the keys' tangents, and clamps outside the first and last key.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        float m_Time, m_Value, m_InTangent, m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Curve;

        public AnimationCurve() { m_Curve = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Curve.Clone();
            set
            {
                var list = new List<Keyframe>(value ?? new Keyframe[0]);
                // Stable sort by time.
                var ordered = new List<KeyValuePair<int, Keyframe>>();
                for (int i = 0; i < list.Count; i++) ordered.Add(new KeyValuePair<int, Keyframe>(i, list[i]));
                ordered.Sort((a, b) => a.Value.time != b.Value.time ? a.Value.time.CompareTo(b.Value.time) : a.Key.CompareTo(b.Key));
                m_Curve = ordered.ConvertAll(p => p.Value).ToArray();
            }
        }

        public int length => m_Curve.Length;
        public Keyframe this[int index] => m_Curve[index];

        // Returns the index of the new key, or -1 when a key already sits at that time.
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Curve.Length && m_Curve[i].time < key.time) i++;
            if (i < m_Curve.Length && m_Curve[i].time == key.time) return -1;
            var list = new List<Keyframe>(m_Curve);
            list.Insert(i, key);
            m_Curve = list.ToArray();
            return i;
        }

        public float Evaluate(float time)
        {
            int n = m_Curve.Length;
            if (n == 0) return 0f;
            // Evaluate always clamps before the first key and after the last. Unity instead
            // follows the curve's preWrapMode and postWrapMode, which can also loop or ping-pong.
            if (n == 1 || time <= m_Curve[0].time) return m_Curve[0].value;
            if (time >= m_Curve[n - 1].time) return m_Curve[n - 1].value;
            int k = 0;
            while (k < n - 2 && time >= m_Curve[k + 1].time) k++;
            Keyframe a = m_Curve[k], b = m_Curve[k + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
            return h00 * a.value + h10 * a.outTangent * dt + h01 * b.value + h11 * b.inTangent * dt;
        }

        // A straight line: both keys carry the slope as their tangents.
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        // Flat tangents at both ends: a smooth start and stop.
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
