/*
 * Immutable inclusive min/max pair, used for the joint's per-axis rotation limits.
 */
using UnityEngine;

namespace BioCamSystem {

	public struct Range {

		public readonly float min;
		public readonly float max;

		public Range(float min, float max) {
			this.min = min;
			this.max = max;
		}

		public float Difference { get { return max - min; } }

		public bool InRange(float value) {
			return value >= min && value <= max;
		}

		public static Range Encapsulate(Range original, float value) {
			// Returns a widened copy: (-10, 20) with 30 gives (-10, 30), and a value already
			// inside leaves the range unchanged.
			float newMin = original.min;
			float newMax = original.max;
			newMin = Mathf.Min(newMin, value);
			newMax = Mathf.Max(newMax, value);
			return new Range(newMin, newMax);
		}
	}

}
