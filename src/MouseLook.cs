/*
 * Turns the object with the mouse each frame, but only while it has an enabled Camera and the
 * Fire1 button is held. The axes setting picks yaw, pitch or both.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour {
	public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	
	public float minimumX = -360F;
	public float maximumX = 360F;
	
	public float minimumY = -60F;
	public float maximumY = 60F;
	
	/// <summary>
	/// Accumulated pitch in degrees, clamped to minimumY..maximumY. Pitch is limited through this
	/// value, not through the transform's own angles.
	/// </summary>
	float rotationY = 0F;
	
	void Update ()
	{
		if( gameObject.GetComponent<Camera>() != null && gameObject.GetComponent<Camera>().enabled && Input.GetButton("Fire1") == true)
		{
			if (axes == RotationAxes.MouseXAndY)
			{
				float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX;
				
				rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
				rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
				
				// Pitch is negated so that moving the mouse up tilts the view up, and roll is
				// reset to zero.
				transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
			}
			else if (axes == RotationAxes.MouseX)
			{
				transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
			}
			else
			{
				rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
				rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
				
				transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
			}
		}
	}
	
	void Start ()
	{
		// Make the rigid body not change rotation
		if (gameObject.GetComponent<Rigidbody>())
			gameObject.GetComponent<Rigidbody>().freezeRotation = true;
	}
}
