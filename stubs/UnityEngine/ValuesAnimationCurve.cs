// Stand-in for the Unity engine's AnimationCurve and Keyframe (UnityEngine): keys with tangents, evaluated as cubic Hermite segments.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        private readonly List<Keyframe> _keys;

        /// <summary>A curve through the keys, taken in order of time.</summary>
        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = new List<Keyframe>(keys);
            _keys.Sort((a, b) => a.time.CompareTo(b.time));
        }

        /// <summary>
        /// Value at time: clamped to the first and last key outside them; between two keys the
        /// Hermite curve through both values with the outgoing and incoming tangents; an infinite
        /// tangent holds the left key's value (a step).
        /// </summary>
        public float Evaluate(float time)
        {
            if (_keys.Count == 0)
                return 0f;
            if (time <= _keys[0].time)
                return _keys[0].value;
            int last = _keys.Count - 1;
            if (time >= _keys[last].time)
                return _keys[last].value;
            int i = 0;
            while (time > _keys[i + 1].time)
                i++;
            Keyframe k0 = _keys[i], k1 = _keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
                return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;
            float s = (time - k0.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }

        /// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
    }
}
