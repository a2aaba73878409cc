using UnityEngine;

public class RadarArrowRenderer : MonoBehaviour
{
	public float size = 30.0f;
	/// <summary>
	/// This is the width of a band around the viewport centre, in viewport units. A point behind
	/// the camera is drawn only when both its x and y fall outside 0.5 ± blindSpot/2, e.g. outside
	/// 0.25..0.75 at 0.5. A point with z exactly 0 is never drawn.
	/// </summary>
	public float blindSpot = 0.5f;
	private Texture arrow;
	private float distanceAbove = 0.0f;
	private Vector2 center;
	private float halfSize;
	private float screenSlope;
	private Camera cam;

	private static RadarArrowRenderer instance = null;
	public static RadarArrowRenderer Instance
	{
		get{ return RadarArrowRenderer.instance; }
	}

	void Awake()
	{
		// The last instance to run Awake becomes Instance.
		RadarArrowRenderer.instance = this;
	}

	// Use this for initialization
	void Start ()
	{
		cam = this.gameObject.GetComponent<Camera>();

		if (cam != null)
		{
			// The texture only loads when a Camera is on the same GameObject. DrawRadarArrowOnGUI
			// uses cam without a null check.
			arrow = (Texture)Resources.Load("Icons/DirectionIcon");
		}
	}

	public void DrawRadarArrowOnGUI(Vector3 position, bool hoverOnScreen, Color color, string label)
	{
		center.x = cam.pixelWidth / 2;
		center.y = cam.pixelHeight / 2;
		// pixelWidth and pixelHeight are ints, so /2 truncates. For 1920x1080 the center is (960,
		// 540) and screenSlope is 0.5625.
		screenSlope = (float)cam.pixelHeight / cam.pixelWidth;
		halfSize  = size * 0.5f;

		// Offset by some fixed amount along the camera's up direction
		// This is only done to make it appear as if the arrow is hovering
		// above its target.
		Vector3 hoveredPos = position + (this.transform.up * distanceAbove);

		// Convert the hovered position to a on-screen position
		Vector3 screenPos = cam.WorldToViewportPoint(hoveredPos);

		// If the point is behind the camera, reflect it
		// about the center of the screen
		if (screenPos.z < 0.0f)
		{
			screenPos.x = 1.0f - screenPos.x;
			screenPos.y = 1.0f - screenPos.y;
		}

		// Make sure to only draw while needed; points behind the camera
		// near the center of the screen fall into a blind spot.
		if ((screenPos.z > 0.0f) || (screenPos.z < 0.0f 
		      && (screenPos.x > 0.5f + blindSpot / 2 || screenPos.x < 0.5 - blindSpot / 2)
		      && (screenPos.y < 0.5 - blindSpot / 2 || screenPos.y > 0.5 + blindSpot / 2)))
		{
			Color oldColor = GUI.color;

			float guiPosX = screenPos.x * cam.pixelWidth;
			float guiPosY = cam.pixelHeight - screenPos.y * cam.pixelHeight;
			
			// A point behind the camera or outside the pixel rectangle gets an arrow pinned to the
			// screen edge.
			if (screenPos.z < 0.0f || 
			    guiPosY < 0.0f || guiPosY > cam.pixelHeight ||
			    guiPosX < 0.0f || guiPosX > cam.pixelWidth)
			{
				Vector2 attachDest = ProjectToEdge(guiPosX, guiPosY);

				Rect arrowRect = new Rect(attachDest.x - halfSize,
				                          attachDest.y - halfSize,
				                          size, size);
				// RotateAroundPivot changes GUI.matrix, so every rotation is undone with the
				// opposite angle after drawing. Otherwise later GUI draws would inherit it.
				float theta = CalculateAngle(cam.pixelWidth / 2, cam.pixelHeight / 2, guiPosX, guiPosY);
				
				// Rotate it so that it will hopefully point at the target
				GUIUtility.RotateAroundPivot(theta, attachDest);
				GUI.color = color;
				
				GUI.DrawTexture(arrowRect, arrow);
				
				// Then unrotate it until it is used again
				GUIUtility.RotateAroundPivot(-theta, attachDest);

				// GUI hack for making the arrow with the foreground.
				arrowRect.width *= 6;
				// The label area is six arrows wide, e.g. 30 becomes 180 px, and starts at the
				// arrow's top-left corner.
				GUI.color = Color.white; 
				GUILayout.BeginArea(arrowRect);
				GUILayout.Label(label);
				GUILayout.EndArea();
			}
			else
			{
				if (hoverOnScreen)
				{
					// The on-screen arrow sits one size above the point and is turned 90 degrees
					// around the point itself.
					Rect arrowRect = new Rect(guiPosX - halfSize,
					                          guiPosY - size,
					                          size, size);
					
					GUI.color = color;
					GUIUtility.RotateAroundPivot(90, new Vector2(guiPosX, guiPosY));
					GUI.DrawTexture(arrowRect, arrow);
					GUIUtility.RotateAroundPivot(-90, new Vector2(guiPosX, guiPosY));

					// GUI hack for making the arrow with the foreground.
					arrowRect.width *= 6;
					GUI.color = Color.white; 
					GUILayout.BeginArea(arrowRect);
					GUILayout.Label(label);
					GUILayout.EndArea();
				}
			}
			// Restores the caller's tint for later GUI drawing.
			GUI.color = oldColor;
		}
	}

	float CalculateAngle(float x1, float  y1, float x2, float  y2)
	{
		// Arctan(y, x) gives us the angle in radians from x to y
		// Multiplying this by 180/pi converts that to degrees
		// Add 180 degrees if delta x is negative, to properly orient it.
		float deltaX = (x2 - x1);
		float deltaY = (y2 - y1);
		// With deltaX = -100 and deltaY = 0, Atan gives 0, plus 180 makes 180 degrees. A deltaX of
		// zero gives ±90 degrees, or NaN when deltaY is also zero.
		float radians = Mathf.Atan(deltaY / deltaX);
		float angle = radians * (180 / Mathf.PI);
		
		if (deltaX < 0)
		{
			angle += 180;
		}
		
		return angle;
	}

	Vector2 ProjectToEdge(float x2, float y2)
	{
		// Finds the intersection point for the line containing the origin
		// (the center of the screen) and (x2, y2), then projects (x2, y2) onto
		// the point of intersection with the screen boundaries.
		
		float deltaX = x2 - (cam.pixelWidth / 2);
		float deltaY = y2 - (cam.pixelHeight / 2);
		
		// Obtain slope
		float slope = deltaY/deltaX;
		
		// Calculate the x or y midpoint of this new line that will intersect
		// the screen. Find the one that intersects it (two cases)
		Vector2 projected = new Vector2(0, 0);
		float t;
		// A line steeper than the screen diagonal meets the top or bottom edge. At 1920x1080 with
		// halfSize 15, deltaX 100 and deltaY -400 give t = 1.3125, y = 15 and x = 1091.25.
		if (slope > screenSlope || slope < -screenSlope)
		{	// Intersect in +-y direction
			t = (center.y - halfSize) / deltaY;
			
			if (deltaY < 0)
			{
				projected.y = halfSize;
				t *= -1;
			}
			else
			{
				projected.y = cam.pixelHeight - halfSize;
			}
			
			projected.x = center.x + (deltaX * t);
		}
		else
		{	// Intersect in +-x direction
			// The halfSize inset keeps the whole arrow inside the left or right edge.
			t = (center.x - halfSize) / deltaX;
			
			if (deltaX < 0)
			{
				projected.x = halfSize;
				t *= -1;
			}
			else
			{
				projected.x = cam.pixelWidth - halfSize;
			}

			projected.y = center.y + (deltaY * t);
		}

		return(projected);
	}
}
