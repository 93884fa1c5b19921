// Stand-in for UnityEngine.AnimationCurve and UnityEngine.Keyframe. Keys made by Keyframe(time, value) have flat
// tangents, so the curve eases (smooth step) from key to key; it is clamped before the first and after the last key.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> _keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys.AddRange(keys);
            _keys.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public Keyframe[] keys => _keys.ToArray();

        public float Evaluate(float time)
        {
            int n = _keys.Count;
            if (n == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            if (time >= _keys[n - 1].time) return _keys[n - 1].value;
            int i = 1;
            while (_keys[i].time < time) i++;
            Keyframe k0 = _keys[i - 1], k1 = _keys[i];
            float t = (time - k0.time) / (k1.time - k0.time);
            return k0.value + (k1.value - k0.value) * t * t * (3f - 2f * t);
        }
    }
}
