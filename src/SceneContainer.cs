/*
 * Draws a translucent blue box in the editor, while this object is selected, enclosing the
 * renderers beneath it.
 */
using UnityEngine;
using System;

public class SceneContainer : MonoBehaviour
{
	public UnityEngine.Object Scene;
	
	Bounds bounds;
	
	void Start ()
	{
	}
	
	public void OnDrawGizmosSelected () 
	{
		bounds = new Bounds(Vector3.zero, Vector3.zero);
		Vector3 center = Vector3.zero;
		Transform[] transforms = transform.GetComponentsInChildren<Transform>();
		foreach (Transform child in transforms)
		{
			if(child != transform)
				center += child.localPosition;
		}
		center /= transform.childCount;
		bounds.center = center;
		
		// Encapsulate only grows the box, so the zero-size starting point at the averaged center
		// always stays inside it.
		foreach (Transform child in transforms)
		{
			if(child != transform && child.renderer != null)
				bounds.Encapsulate(child.renderer.bounds);
		}
		Gizmos.color = new Color (0.1f, 0.4f, 1.0f, 0.5f);
		Gizmos.DrawCube(bounds.center, bounds.size);
		Gizmos.DrawWireCube (bounds.center, bounds.size);
	}
}
