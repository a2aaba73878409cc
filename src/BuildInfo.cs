/*
 * Loads the build-info.deploy text resource on first request and caches its text, or a placeholder
 * message when the resource is missing, for every later call.
 */
using UnityEngine;

public class BuildInfo
{
	static private string buildInfo;
	
	static public string GetBuildInfo()
	{
		if (buildInfo == null)
		{
			var buildInfoOverride = Resources.Load("build-info.deploy", typeof(TextAsset)) as TextAsset;
			
			if (buildInfoOverride == null)
			{
				buildInfo = "<Could not load Assets/Resources/build-info.deploy.txt>";
			}
			else
			{
				buildInfo = buildInfoOverride.text;
			}
		}
		
		return buildInfo;
	}
}
