/*
 * Runs scene loads with optional fades by creating a temporary SceneLoadTransition object that
 * plays the chosen sequence and then destroys itself. Each public LoadScene_ method calls
 * LoadScene_Internal, which does nothing while another transition object exists; otherwise it
 * copies the settings onto a new component and calls BeginTransition. The object is marked
 * DontDestroyOnLoad before LevelLoadMgr.LoadLevel so it survives the load. The None,
 * TitleCardButton and FadeOut paths finish in OnLevelWasLoaded, while the FadeIn paths run
 * coroutines that fade the screen back in after loading. FadeOut uses a cube placed in front of
 * the camera, and the fade-in paths use ScreenColorFade.
 */
using System;
using System.Collections;
using UnityEngine;

public class SceneLoadTransition : MonoBehaviour
{
	public enum TransitionType
	{
		None,
		FadeOut,
		FadeOutFadeIn,
		TitleCardButton,
		FadeIn
	}

	private const string _titleCardSceneName = "TitleCard";

	/// <summary>
	/// Shared counter that other code raises to stop FadeIn from revealing the scene; while it has
	/// requests, the screen is held black instead.
	/// </summary>
	private static RequestCounter _blockFadeIn = new RequestCounter();

	private TransitionType _transitionType;

	private string _intendedLevelNameToLoad = string.Empty;

	private Action _onFadeoutComplete;

	/// <summary>
	/// Static, so the cube that FadeOut creates and keeps across the load can be destroyed by
	/// OnLevelWasLoaded in the new scene.
	/// </summary>
	private static GameObject _cameraFader = null;

	private static Color _defaultFadeColor = Color.black;

	private static float _defaultFadeRate = 0.25f;

	private Color _fadeColor = _defaultFadeColor;

	private float _fadeOutRate = _defaultFadeRate;

	private float _fadeInRate = _defaultFadeRate;

	/// <summary>
	/// Passed negated as LoadLevel's second argument, so preserveProgression set to false passes
	/// true.
	/// </summary>
	private bool _cachePlayerState = true;

	public static string TitleCardSceneName
	{
		get
		{
			return _titleCardSceneName;
		}
	}

	public static RequestCounter BlockFadeIn
	{
		get
		{
			return _blockFadeIn;
		}
	}

	private float RealtimeDeltaTime
	{
		get
		{
			return TimeManager.RealtimeDeltaTime;
		}
	}

	private static bool IsSceneTransitionInProgress()
	{
		// Finds any live SceneLoadTransition, including one kept across a load by
		// DontDestroyOnLoad.
		return (UnityEngine.Object)UnityEngine.Object.FindObjectOfType(typeof(SceneLoadTransition)) as SceneLoadTransition != (UnityEngine.Object)null;
	}

	public static void LoadScene_Instant(string intendedLevelNameToLoad)
	{
		LoadScene_Internal(intendedLevelNameToLoad, TransitionType.None, _defaultFadeColor, _defaultFadeRate, _defaultFadeRate, null);
	}

	public static void LoadScene_FadeOut(string intendedLevelNameToLoad, Color fadeColor, float fadeOutRate, Action onFadeoutComplete = null)
	{
		LoadScene_Internal(intendedLevelNameToLoad, TransitionType.FadeOut, fadeColor, fadeOutRate, _defaultFadeRate, onFadeoutComplete);
	}

	public static void LoadScene_FadeOutFadeIn(string intendedLevelNameToLoad, Color fadeColor, float fadeOutRate, float fadeInRate, Action onFadeoutComplete = null, bool preserveProgression = true)
	{
		LoadScene_Internal(intendedLevelNameToLoad, TransitionType.FadeOutFadeIn, fadeColor, fadeOutRate, fadeInRate, onFadeoutComplete, preserveProgression);
	}

	public static void LoadScene_TitleCardButton(string intendedLevelNameToLoad)
	{
		LoadScene_Internal(intendedLevelNameToLoad, TransitionType.TitleCardButton, _defaultFadeColor, _defaultFadeRate, _defaultFadeRate, null);
	}

	public static void LoadScene_FadeIn(string intendedLevelNameToLoad, Color fadeColor, float fadeInRate)
	{
		LoadScene_Internal(intendedLevelNameToLoad, TransitionType.FadeIn, fadeColor, _defaultFadeRate, fadeInRate, null);
	}

	private static void LoadScene_Internal(string intendedLevelNameToLoad, TransitionType transitionType, Color fadeColor, float fadeOutRate, float fadeInRate, Action onFadeoutComplete = null, bool preserveProgression = true)
	{
		// A request made during a running transition is dropped without being queued, and its
		// settings are lost.
		if (!IsSceneTransitionInProgress())
		{
			GameObject obj = new GameObject("SceneLoadTransition");
			SceneLoadTransition sceneLoadTransition = obj.AddComponent<SceneLoadTransition>();
			sceneLoadTransition._intendedLevelNameToLoad = intendedLevelNameToLoad;
			sceneLoadTransition._transitionType = transitionType;
			sceneLoadTransition._fadeColor = fadeColor;
			sceneLoadTransition._fadeOutRate = fadeOutRate;
			sceneLoadTransition._fadeInRate = fadeInRate;
			sceneLoadTransition._onFadeoutComplete = onFadeoutComplete;
			sceneLoadTransition._cachePlayerState = preserveProgression;
			sceneLoadTransition.BeginTransition();
		}
	}

	private void BeginTransition()
	{
		switch (_transitionType)
		{
		case TransitionType.None:
			NoFade_LoadScene();
			break;
		case TransitionType.FadeOut:
			StartCoroutine(FadeOut_LoadScene());
			break;
		case TransitionType.FadeOutFadeIn:
			StartCoroutine(FadeOut_LoadScene_FadeIn());
			break;
		// TitleCardButton loads the same way as None here; its type is still stored and checked in
		// OnLevelWasLoaded.
		case TransitionType.TitleCardButton:
			NoFade_LoadScene();
			break;
		case TransitionType.FadeIn:
			StartCoroutine(LoadScene_FadeIn());
			break;
		default:
			NoFade_LoadScene();
			break;
		}
	}

	private void NoFade_LoadScene()
	{
		// Keeps this object alive through the load so OnLevelWasLoaded and the remaining coroutine
		// steps can run in the new scene.
		UnityEngine.Object.DontDestroyOnLoad(this);
		LevelLoadMgr.LoadLevel(_intendedLevelNameToLoad, !_cachePlayerState);
	}

	private void OnLevelWasLoaded()
	{
		UnityEngine.Debug.Log("[SceneLoadTransition] Completed loading '" + Application.loadedLevelName + "'.", this);
		// The two fade-in paths destroy the object themselves after FadeIn, so only the other
		// types clean up here, together with any cube carried over from FadeOut.
		if (_transitionType != TransitionType.FadeOutFadeIn && _transitionType != TransitionType.FadeIn)
		{
			DestroyCameraFader();
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private GameObject CreateCameraFader()
	{
		_cameraFader = GameObject.CreatePrimitive(PrimitiveType.Cube);
		// FadeOut later tints the sharedMaterial, so the tint change applies to this material
		// asset itself and not to a per-renderer copy.
		_cameraFader.GetComponent<Renderer>().material = WorldProperties.Instance.mat_CameraFader;
		RepositionCameraFader();
		return _cameraFader;
	}

	private IEnumerator FadeOut_LoadScene()
	{
		CreateCameraFader();
		Material mat = _cameraFader.GetComponent<Renderer>().sharedMaterial;
		Color alphaColor = _fadeColor;
		alphaColor.a = 0f;
		mat.SetColor("_TintColor", alphaColor);
		yield return null;
		// Alpha rises by realtime delta times rate each frame, so the fade lasts about 1/rate
		// seconds; at the default 0.25 that is about 4 seconds.
		while (alphaColor.a < 1f)
		{
			alphaColor.a += RealtimeDeltaTime * _fadeOutRate;
			mat.SetColor("_TintColor", alphaColor);
			yield return null;
		}
		if (_onFadeoutComplete != null)
		{
			_onFadeoutComplete();
		}
		yield return null;
		// Detaches the cube from the camera and keeps it across the load, so the screen stays
		// covered until OnLevelWasLoaded destroys it.
		_cameraFader.transform.parent = null;
		UnityEngine.Object.DontDestroyOnLoad(_cameraFader);
		NoFade_LoadScene();
	}

	private IEnumerator FadeOut_LoadScene_FadeIn()
	{
		IEnumerator cachedEnumerator;
		// When the screen is already covered, the fade and the silencing are skipped, but the
		// fade-out callback still fires, so callers get it on both paths.
		if (NeedsToFadeOut())
		{
			BusSnapshotLogic.SetSilent(silent: true);
			cachedEnumerator = FadeOut();
			// Runs FadeOut, LoadLevel and FadeIn in that order by driving each nested enumerator
			// from this one.
			while (cachedEnumerator.MoveNext())
			{
				yield return cachedEnumerator;
			}
		}
		else if (_onFadeoutComplete != null)
		{
			_onFadeoutComplete();
		}
		cachedEnumerator = LoadLevel();
		while (cachedEnumerator.MoveNext())
		{
			yield return cachedEnumerator;
		}
		cachedEnumerator = FadeIn();
		while (cachedEnumerator.MoveNext())
		{
			yield return cachedEnumerator;
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private IEnumerator LoadScene_FadeIn()
	{
		IEnumerator cachedEnumerator = LoadLevel();
		while (cachedEnumerator.MoveNext())
		{
			yield return cachedEnumerator;
		}
		cachedEnumerator = FadeIn();
		while (cachedEnumerator.MoveNext())
		{
			yield return cachedEnumerator;
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private IEnumerator FadeOut()
	{
		yield return null;
		// Starts a static black fade that is not cleared afterward; the loop below only waits
		// about 1/_fadeOutRate seconds of real time before forcing a black screen.
		ScreenColorFade.StartTotalFade(ScreenColorFade.Fade.DONT_CLEAR, Color.black, 1f, ScreenColorFade.FadeType.STATIC);
		for (float counter = 0f; counter < 1f; counter += RealtimeDeltaTime * _fadeOutRate)
		{
			yield return null;
		}
		yield return null;
		ScreenColorFade.BlackScreen();
		if (_onFadeoutComplete != null)
		{
			_onFadeoutComplete();
		}
		yield return null;
	}

	private bool NeedsToFadeOut()
	{
		return GlobalSingletonWrapper<ScreenColorFade>.Instance != null && !GlobalSingletonWrapper<ScreenColorFade>.Instance.GetIsScreenCovered();
	}

	private IEnumerator LoadLevel()
	{
		NoFade_LoadScene();
		yield return null;
	}

	private IEnumerator FadeIn()
	{
		// Fades from black to clear only when nothing blocks fade-in and BioCamManager has no
		// instance; otherwise the screen is held black for other code to reveal.
		if (!BlockFadeIn.HasRequests() && BioCamManager.Instance == null)
		{
			// The counter only times the wait: it starts at 1 and falls by delta times rate, so at
			// the default 0.25 it waits about 4 seconds.
			float counter = 1f;
			ScreenColorFade.StartTotalFade(ScreenColorFade.Fade.CLEAR_AFTER_FADE, Color.black, Color.clear, 1f, ScreenColorFade.FadeType.STATIC);
			while (counter > 0f)
			{
				counter -= RealtimeDeltaTime * _fadeInRate;
				yield return null;
			}
		}
		else
		{
			BlockScreen();
			yield return null;
		}
	}

	private void BlockScreen()
	{
		// Forces black only when no fade is active, so a fade already running is not overridden.
		if (GlobalSingletonWrapper<ScreenColorFade>.Instance == null || !GlobalSingletonWrapper<ScreenColorFade>.Instance.FadeActive)
		{
			ScreenColorFade.BlackScreen();
		}
	}

	private void DestroyCameraFader()
	{
		// A Unity object that has already been destroyed converts to false, so it is skipped, but
		// the static reference is still cleared.
		if ((bool)_cameraFader)
		{
			UnityEngine.Object.DestroyImmediate(_cameraFader);
		}
		_cameraFader = null;
	}

	private void RepositionCameraFader()
	{
		if (BioCamManager.Instance != null)
		{
			// Prefers BioCamManager's main camera, and otherwise uses Camera.main.
			_cameraFader.transform.parent = BioCamManager.Instance.MainCamera.transform;
		}
		else
		{
			_cameraFader.transform.parent = Camera.main.transform;
		}
		// Places the cube 0.05 units in front of the camera, turned 180 degrees about z, and
		// scales it to 2.4 by 1.5 by 0.15.
		_cameraFader.transform.localPosition = new Vector3(0f, 0f, 0.05f);
		_cameraFader.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
		_cameraFader.transform.localScale = new Vector3(1.6f, 1f, 0.1f) * 1.5f;
	}
}
