using System;
using System.IO;

public static class IOSSandboxFileUtilities
{
	//Possible folders to use
	//1.) The library can contain any file that you don't want (or don't need), so you don't save it if you don't have to. Although it is called library, it should contain all implementation files. Examples of typical contained folders are Caches and Preferences.
	//2.) The Documents folder should contain any data files that can be made available to the user. For example, in a game app, a document could contain a saved-game file. Files that need to be accessible to your app can be put here, but it must not be used to store things such as temporary files to avoid huge backups and degradation in performance. For better performance files are stored both in the cloud and on the device, they can also be removed from the device in low-disk-space situations. Those don't need to be backed up should use instead the library directory.
	//3.) The temp folder is a convenient place to put a temporary file, which doesn't survive the app execution. You must remove those files when you finish with them, to avoid wasting user's storage space.

	private const string LIBRARY_DIRECTORY_NAME = "Library/";
	private const string DOCUMENTS_DIRECTORY_NAME = "Documents/";

	/// <summary>
	/// Returns whether the path changed; a file URL is turned into its path first.
	/// </summary>
	public static bool GetRelativeSandboxPath(string pathOrURL, out string relativePath)
	{
		bool changesMade  = false;

		if(pathOrURL.StartsWith("file://") == true)
		{
			Uri fileUri = new Uri(pathOrURL);
			pathOrURL = Uri.UnescapeDataString(fileUri.AbsolutePath);
			changesMade = true;
		}

		// A path that begins with the folder name is already relative and is returned unchanged;
		// otherwise everything before the first match is cut, so "/x/app/Library/a" becomes
		// "Library/a".
		if(pathOrURL.StartsWith(LIBRARY_DIRECTORY_NAME) == false &&
			pathOrURL.Contains(LIBRARY_DIRECTORY_NAME) == true)
		{
			//if we found the library folder, then back out the file path of the sandbox
			int indexOfLibrary = pathOrURL.IndexOf(LIBRARY_DIRECTORY_NAME);
			relativePath = pathOrURL.Remove(0, indexOfLibrary);
			changesMade = true;
		}
		else if(pathOrURL.StartsWith(DOCUMENTS_DIRECTORY_NAME) == false &&
			pathOrURL.Contains(DOCUMENTS_DIRECTORY_NAME) == true)
		{
			//if we found the documents folder, then back out the file path of the sandbox
			int indexOfLibrary = pathOrURL.IndexOf(DOCUMENTS_DIRECTORY_NAME);
			relativePath = pathOrURL.Remove(0, indexOfLibrary);
			changesMade = true;
		}
		else
		{
			relativePath = pathOrURL;
		}

	return changesMade;
}

public static string GetRelativeSandboxPath(string pathOrURL)
{
	string relativePath;
	GetRelativeSandboxPath(pathOrURL, out relativePath);
	return relativePath;
}

/// <summary>
/// Joins the relative path to the parent of the persistent data path, the folder that holds Library
/// and Documents.
/// </summary>
public static string GetAbsoluteSandboxPath(string relativePath)
{
	//cut off the data path the last folder
	return Path.Combine(Path.GetDirectoryName(UnityEngine.Application.persistentDataPath), relativePath);
}
}
