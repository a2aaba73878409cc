/*
 * Brings up the CRI audio middleware and then the AudioCuePlayer pool. A coroutine started in
 * Awake first waits for a patch OBB mount if one was begun. It then instantiates the CRI prefabs
 * and sets canStart. The pool is initialized once, by Start or by the coroutine, whichever runs
 * after canStart is set.
 */
using UnityEngine;
using System.Collections;

public class AudioInitializer : MonoBehaviour
{
	/// <summary>
	/// Static, so only an initializer that finds them null instantiates the prefabs; later
	/// instances skip them.
	/// </summary>
	private static GameObject _criWareInitializer;
	private static GameObject _criAtom;
	[SerializeField] private Object _criWareInitializerPrefab;
	[SerializeField] private Object _criAtomPrefab;
	[SerializeField] private Object _criWareErrorHandlerPrefab;

	private bool canStart = false;

    private bool patchStateChanged;

    private void Awake ()
	{
		StartCoroutine(initCO());
	}

    private void OnPatchStateChanged(string path, int state)
    {
        patchStateChanged = true;
    }

	private IEnumerator initCO()
    {
		#region OBB Mount
		var patchRawPath = GooglePlayDownloader.GetPatchOBBPath(
												  GooglePlayDownloader.GetExpansionFilePath());
		// Waits only when the patch is not yet mounted and MountObb returns true; the callback
		// sets patchStateChanged whatever state it reports.
		if (ObbUtil.ObbMounter.Instance.IsObbMounted(patchRawPath) == false &&
            ObbUtil.ObbMounter.Instance.MountObb(patchRawPath, null, OnPatchStateChanged))
        {
            while(!patchStateChanged)
            {
                // Waiting
                yield return null;
            }
        }
		#endregion
		
		Initialize();
		canStart = true;
		
		yield return null;
		
		// If no wait happened, canStart was set before Start ran, Start initialized the pool and
		// cleared the flag, and this check skips; otherwise this call does it.
		if(canStart)
        {
			AudioCuePlayer.InitializePool(true);
		}

		if(IntroSpawner.Instance != null) { IntroSpawner.Instance.ContinueStart(); }
	}

    void Start ()
    {
		if(canStart) {
			AudioCuePlayer.InitializePool(true);
			canStart = false;
		}
	}

	private void Initialize()
    {
		if (_criWareInitializer == null && _criWareInitializerPrefab != null)
        {
			_criWareInitializer = Instantiate(_criWareInitializerPrefab) as GameObject;
		}

		if (_criAtom == null && _criAtomPrefab != null)
        {
			_criAtom = Instantiate(_criAtomPrefab) as GameObject;
		}

		UserVolumeControl.SyncAll();
	}
}
