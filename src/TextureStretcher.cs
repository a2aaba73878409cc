using UnityEngine;

public class TextureStretcher : MonoBehaviour 
{
	const float HALF_PLANE_SIZE_MODEL_SPACE = 0.5f;
	
	[SerializeField]
	Camera cam = null;
	
	void Awake() 
	{
		// need to update the scale based on the camera aspect ratio
		ScaleToFitViewport();
	}
	
	/// <summary>
	/// Assumes a unit quad (±0.5) and an orthographic camera. orthographicSize 5 gives a y scale of
	/// 10, and a 16:9 aspect then gives an x scale of about 17.78.
	/// </summary>
	void ScaleToFitViewport()
	{
		// check for a camera reference
		if( cam != null )
		{
			var myScale = transform.localScale;

			// adjust the height to match the camera's vertical viewing area
			myScale.y = (cam.orthographicSize / HALF_PLANE_SIZE_MODEL_SPACE);
			
			myScale.x =  myScale.y * cam.aspect;

			// apply the new scale
			transform.localScale = myScale;	
		}
			
	}

}
