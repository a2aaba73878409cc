/*
 * Spins this object's transform about its forward axis at speed degrees per second until
 * togglePauseRotation pauses it.
 */
using UnityEngine;


namespace Prime31
{
	public class CubeRotator : MonoBehaviour
	{
		private Transform cube;
		public float speed = 15;
		private bool shouldRotate = true;


		void Start()
		{	
			cube = GetComponent<Transform>();
		}


		void Update()
		{
			// rotate the target object
			if( shouldRotate )
				cube.Rotate( Vector3.forward, Time.deltaTime * speed );
		}


		/// <summary>
		/// Each call flips the pause state.
		/// </summary>
		public void togglePauseRotation()
		{
			Debug.Log( "toggle pause" );
			shouldRotate = !shouldRotate;
		}
	}
}
