// Stand-in for UnityEngine's AnimationCurve (maths), written for this project: only what src calls.
using System;

namespace UnityEngine
{
	public class AnimationCurve
	{
		Keyframe[] m_keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public AnimationCurve() : this(new Keyframe[0]) { }

		public Keyframe[] keys
		{
			get => (Keyframe[])m_keys.Clone();
			set
			{
				m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_keys, (p, q) => p.time.CompareTo(q.time));
			}
		}

		// Clamped before the first and after the last key; cubic Hermite between neighbouring keys,
		// using the left key's outTangent and the right key's inTangent (an infinite tangent means a step).
		public float Evaluate(float time)
		{
			int n = m_keys.Length;
			if (n == 0) return 0f;
			if (time <= m_keys[0].time) return m_keys[0].value;
			if (time >= m_keys[n - 1].time) return m_keys[n - 1].value;
			int i = 0;
			while (i < n - 2 && time >= m_keys[i + 1].time) i++;
			Keyframe k0 = m_keys[i], k1 = m_keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}
	}
}
