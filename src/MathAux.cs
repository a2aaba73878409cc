using UnityEngine;

/// <summary>
/// Small math helpers. "IgnoreY" variants work on the horizontal (x, z) plane.
/// </summary>
public static class MathAux
{
	private const float Epsilon = 0.0001f;

	public static bool Approx(float a, float b)
	{
		return Approx(a, b, Epsilon);
	}

	public static bool Approx(float a, float b, float tolerance)
	{
		return Mathf.Abs(a - b) <= tolerance;
	}

	/// <summary>
	/// Every component within tolerance.
	/// </summary>
	public static bool Approx(Vector2 a, Vector2 b, float tolerance)
	{
		return Approx(a.x, b.x, tolerance) && Approx(a.y, b.y, tolerance);
	}

	public static bool Approx(Vector3 a, Vector3 b, float tolerance)
	{
		return Approx(a.x, b.x, tolerance) && Approx(a.y, b.y, tolerance) && Approx(a.z, b.z, tolerance);
	}

	public static float Square(float value)
	{
		return value * value;
	}

	public static int Mod(int value, int modulus)
	{
		int result = value % modulus;
		return result < 0 ? result + modulus : result;
	}

	public static bool HaveOppositeSigns(float a, float b)
	{
		return (a < 0f && b > 0f) || (a > 0f && b < 0f);
	}

	/// <summary>
	/// The value at x on the line through (x0, y0) and (x1, y1).
	/// </summary>
	public static float Lerp(float x0, float y0, float x1, float y1, float x)
	{
		return y0 + (y1 - y0) * (x - x0) / (x1 - x0);
	}

	/// <summary>
	/// Keeps current while target stays within threshold of it, so small jitter does not move it.
	/// </summary>
	public static float StickTo(float target, float current, float threshold)
	{
		return Mathf.Abs(target - current) > threshold ? target : current;
	}

	/// <summary>
	/// Angle from 'from' to 'to' around axis, in (-180, 180].
	/// </summary>
	public static float AngleSignedInDegrees(Vector3 from, Vector3 to, Vector3 axis)
	{
		float angle = Vector3.Angle(from, to);
		return Vector3.Dot(axis, Vector3.Cross(from, to)) < 0f ? -angle : angle;
	}

	public static float AngleNonSigned(Vector3 from, Vector3 to)
	{
		return Vector3.Angle(from, to);
	}

	public static float ConvertAngleTo180Range(float angle)
	{
		angle = Mathf.Repeat(angle, 360f);
		return angle > 180f ? angle - 360f : angle;
	}

	/// <summary>
	/// The same direction written with the other sign, e.g. 90 becomes -270.
	/// </summary>
	public static float ConvertAngleToOppositeSign(float angle)
	{
		return angle >= 0f ? angle - 360f : angle + 360f;
	}

	/// <summary>
	/// The angle plus a whole number of turns that lies nearest to reference.
	/// </summary>
	public static float GetClosestAngleRepresentation(float angle, float reference)
	{
		return reference + ConvertAngleTo180Range(angle - reference);
	}

	public static Vector3 DifferenceIgnoreY(Vector3 to, Vector3 from)
	{
		Vector3 difference = to - from;
		difference.y = 0f;
		return difference;
	}

	/// <summary>
	/// The horizontal unit direction from 'from' to 'to'.
	/// </summary>
	public static Vector3 DirectionIgnoreY(Vector3 to, Vector3 from)
	{
		return DifferenceIgnoreY(to, from).normalized;
	}

	public static Vector3 RemoveYNormalized(Vector3 vector)
	{
		vector.y = 0f;
		return vector.normalized;
	}

	public static float SqrMagnitudeIgnoreY(Vector3 vector)
	{
		return vector.x * vector.x + vector.z * vector.z;
	}

	public static float SqrMagnitudeIgnoreY(Vector3 a, Vector3 b)
	{
		return SqrMagnitudeIgnoreY(a - b);
	}

	public static Vector2 ToTopDown(Vector3 vector)
	{
		return new Vector2(vector.x, vector.z);
	}

	public static bool OnSimilarYPlane(Vector3 a, Vector3 b, float maxYDifference)
	{
		return Mathf.Abs(a.y - b.y) < maxYDifference;
	}

	/// <summary>
	/// Where the infinite lines through a1-a2 and b1-b2 cross on the (x, z) plane. Parallel lines
	/// set intersects to false and give a1.
	/// </summary>
	public static Vector2 InfiniteLinesIntersectIgnoreY(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2, out bool intersects)
	{
		Vector2 p = ToTopDown(a1);
		Vector2 r = ToTopDown(a2) - p;
		Vector2 q = ToTopDown(b1);
		Vector2 s = ToTopDown(b2) - q;
		float denominator = Cross(r, s);
		intersects = !Approx(denominator, 0f, 1e-6f);
		if (!intersects)
		{
			return p;
		}
		float t = Cross(q - p, s) / denominator;
		return p + r * t;
	}

	public static bool LinesIntersectIgnoreY(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2, float tolerance)
	{
		return LinesIntersectIgnoreY(ToTopDown(a1), ToTopDown(a2), ToTopDown(b1), ToTopDown(b2), tolerance);
	}

	/// <summary>
	/// Whether segments a1-a2 and b1-b2 cross, each allowed to reach tolerance past its ends.
	/// </summary>
	public static bool LinesIntersectIgnoreY(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, float tolerance)
	{
		Vector2 r = a2 - a1;
		Vector2 s = b2 - b1;
		float denominator = Cross(r, s);
		if (Approx(denominator, 0f, 1e-6f))
		{
			return false;
		}
		float t = Cross(b1 - a1, s) / denominator;
		float u = Cross(b1 - a1, r) / denominator;
		float tTolerance = r.magnitude > 0f ? tolerance / r.magnitude : 0f;
		float uTolerance = s.magnitude > 0f ? tolerance / s.magnitude : 0f;
		return t >= -tTolerance && t <= 1f + tTolerance && u >= -uTolerance && u <= 1f + uTolerance;
	}

	/// <summary>
	/// How much an object must be scaled to cover screenFraction of the screen height at its
	/// distance from the camera.
	/// </summary>
	public static float ScreenScale(Camera camera, Transform target, float screenFraction)
	{
		float distance = Vector3.Distance(camera.transform.position, target.position);
		float visibleHeight = camera.orthographic
			? camera.orthographicSize * 2f
			: 2f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		return visibleHeight * screenFraction;
	}

	static float Cross(Vector2 a, Vector2 b)
	{
		return a.x * b.y - a.y * b.x;
	}
}
