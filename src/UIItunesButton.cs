/*
 * Opens the serialized url through Application.OpenURL whenever OnClick is invoked.
 */
using UnityEngine;

public class UIItunesButton : MonoBehaviour 
{
	public string url;
	
	void OnClick() 
	{
		Application.OpenURL(url);
	}
	
}
