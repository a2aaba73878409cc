// Stand-in for Reaktion's jitter motion: keeps the noise settings the code sets; the object is not shaken (camera effect only).
using UnityEngine;

namespace Reaktion
{
	public class JitterMotion : MonoBehaviour
	{
		public float positionFrequency;
		public float rotationFrequency;
		public float positionAmount;
		public float rotationAmount;
		public Vector3 positionComponents = Vector3.one;
		public Vector3 rotationComponents = Vector3.one;
		public int positionOctave;
		public int rotationOctave;
	}
}
