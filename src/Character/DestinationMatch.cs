using UnityEngine;

namespace Character
{
	/// <summary>
	/// Slides a character onto a destination: over matchTime it is carried from the start to the
	/// destination on the horizontal plane, then held there for holdTime.
	/// </summary>
	public class DestinationMatch
	{
		private readonly Vector3 destination;
		private readonly Vector3 start;
		private readonly float matchTime;
		private readonly float holdTime;
		private readonly float startTime;

		public DestinationMatch(Vector3 destination, Vector3 start, float matchTime, float holdTime)
		{
			this.destination = destination;
			this.start = start;
			this.matchTime = matchTime;
			this.holdTime = holdTime;
			this.startTime = Time.time;
		}

		private float Elapsed
		{
			get { return Time.time - startTime; }
		}

		/// <summary>
		/// The destination has been reached.
		/// </summary>
		public bool FinishedMatch()
		{
			return Elapsed >= matchTime;
		}

		public bool IsExpired()
		{
			return Elapsed >= matchTime + holdTime;
		}

		/// <summary>
		/// The horizontal move that takes currentPosition to where the match wants it this frame.
		/// The height change of the given delta is kept.
		/// </summary>
		public Vector3 CalculateDeltaPosition(Vector3 currentPosition, Vector3 delta)
		{
			float progress = matchTime > 0f ? Mathf.Clamp01(Elapsed / matchTime) : 1f;
			Vector3 wanted = Vector3.Lerp(start, destination, progress);
			Vector3 matched = MathAux.DifferenceIgnoreY(wanted, currentPosition);
			matched.y = delta.y;
			return matched;
		}
	}
}
