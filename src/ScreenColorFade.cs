using System;
using UnityEngine;

/// <summary>
/// A coloured overlay over the screen, drawn by its own camera. A fade moves the overlay from one
/// colour to another in real time; DONT_CLEAR keeps the overlay up at the end colour, and
/// CLEAR_AFTER_FADE removes it. OnFadeComplete is raised when a fade ends.
/// </summary>
public class ScreenColorFade : GlobalSingletonWrapper<ScreenColorFade>
{
	public enum Fade
	{
		DONT_CLEAR,
		CLEAR_AFTER_FADE
	}

	/// <summary>
	/// The look of the fade. NONE is no fade.
	/// </summary>
	public enum FadeType
	{
		NONE,
		STATIC,
		STATIC_VPOS,
		DIGITAL_VIDEO,
		TEXTURE
	}

	public event Action OnFadeComplete;

	private Camera fadeCamera;
	private bool fadeActive;
	private bool fading;
	private FadeType activeFadeType = FadeType.NONE;
	private FadeType currentFadeType = FadeType.NONE;
	private Fade fadeMode;
	private Color fromColor;
	private Color toColor;
	private Color currentColor = Color.clear;
	private float duration;
	private float elapsed;
	private Vector3 viewportPosition = new Vector3(0.5f, 0.5f, 1f);

	/// <summary>
	/// True while the overlay is up, fading or held.
	/// </summary>
	public bool FadeActive
	{
		get { return fadeActive; }
	}

	/// <summary>
	/// The type of the overlay that is up, fading or held; NONE when there is none.
	/// </summary>
	public FadeType ActiveFadeType
	{
		get { return activeFadeType; }
	}

	/// <summary>
	/// The type of the last fade started, kept after it ends.
	/// </summary>
	public FadeType CurrentFadeType
	{
		get { return currentFadeType; }
	}

	public Camera FadeCamera
	{
		get { return fadeCamera; }
	}

	protected override string GetInstantiatedObjectName() { return "Screen Color Fade"; }

	protected override void Init()
	{
		GameObject cameraObject = new GameObject("ScreenColorFadeCamera");
		cameraObject.transform.parent = transform;
		fadeCamera = cameraObject.AddComponent<Camera>();
		fadeCamera.clearFlags = CameraClearFlags.Depth;
		fadeCamera.depth = 100f;
		fadeCamera.enabled = false;
	}

	public Color GetCurrentFadeColor()
	{
		return currentColor;
	}

	/// <summary>
	/// True when the overlay hides the whole screen.
	/// </summary>
	public bool GetIsScreenCovered()
	{
		return fadeActive && currentColor.a >= 1f;
	}

	public static bool IsSnapshotFade(FadeType fadeType)
	{
		return fadeType == FadeType.DIGITAL_VIDEO;
	}

	/// <summary>
	/// A fade over the game view only.
	/// </summary>
	public static void StartGameFade(Fade fade, Color from, Color to, float duration, FadeType fadeType)
	{
		StartGameFade(fade, from, to, duration, fadeType, new Vector3(0.5f, 0.5f, 1f));
	}

	public static void StartGameFade(Fade fade, Color from, Color to, float duration, FadeType fadeType, Vector3 viewportPosition)
	{
		GetOrCreate().Begin(fade, from, to, duration, fadeType, viewportPosition, false);
	}

	/// <summary>
	/// A fade over everything, the interface included.
	/// </summary>
	public static void StartTotalFade(Fade fade, Color from, Color to, float duration)
	{
		StartTotalFade(fade, from, to, duration, FadeType.STATIC);
	}

	/// <summary>
	/// Fades from the colour shown now.
	/// </summary>
	public static void StartTotalFade(Fade fade, Color to, float duration, FadeType fadeType)
	{
		ScreenColorFade screenColorFade = GetOrCreate();
		screenColorFade.Begin(fade, screenColorFade.currentColor, to, duration, fadeType, screenColorFade.viewportPosition, true);
	}

	public static void StartTotalFade(Fade fade, Color from, Color to, float duration, FadeType fadeType)
	{
		ScreenColorFade screenColorFade = GetOrCreate();
		screenColorFade.Begin(fade, from, to, duration, fadeType, screenColorFade.viewportPosition, true);
	}

	/// <summary>
	/// Fades the overlay away from the colour shown now.
	/// </summary>
	public static void ClearFade(float duration)
	{
		ScreenColorFade screenColorFade = GetOrCreate();
		screenColorFade.Begin(Fade.CLEAR_AFTER_FADE, screenColorFade.currentColor, Color.clear, duration, screenColorFade.currentFadeType, screenColorFade.viewportPosition, true);
	}

	/// <summary>
	/// Covers the screen in black at once and holds it.
	/// </summary>
	public static void BlackScreen()
	{
		ScreenColorFade screenColorFade = GetOrCreate();
		screenColorFade.Begin(Fade.DONT_CLEAR, Color.black, Color.black, 0f, FadeType.STATIC, screenColorFade.viewportPosition, true);
	}

	/// <summary>
	/// Zooms the fade camera onto a viewport region (x, y lower left; z, w upper right) for the
	/// duration, then gives the whole screen back.
	/// </summary>
	public static void Enhance(Vector4 viewportRegion, float duration)
	{
		ScreenColorFade screenColorFade = GetOrCreate();
		screenColorFade.fadeCamera.rect = new Rect(viewportRegion.x, viewportRegion.y, viewportRegion.z - viewportRegion.x, viewportRegion.w - viewportRegion.y);
		screenColorFade.Begin(Fade.CLEAR_AFTER_FADE, Color.clear, Color.clear, duration, FadeType.DIGITAL_VIDEO, screenColorFade.viewportPosition, false);
	}

	private static ScreenColorFade GetOrCreate()
	{
		return Instance != null ? Instance : CreateInstance();
	}

	private void Begin(Fade fade, Color from, Color to, float duration, FadeType fadeType, Vector3 viewportPosition, bool coverInterface)
	{
		fadeMode = fade;
		fromColor = from;
		toColor = to;
		this.duration = duration;
		this.viewportPosition = viewportPosition;
		elapsed = 0f;
		currentColor = from;
		fadeActive = true;
		fading = true;
		activeFadeType = fadeType;
		currentFadeType = fadeType;
		fadeCamera.cullingMask = coverInterface ? -1 : ~(1 << LayerMask.NameToLayer("UI"));
		fadeCamera.enabled = true;
		if (duration <= 0f)
		{
			Finish();
		}
	}

	private void Update()
	{
		if (!fading)
		{
			return;
		}
		elapsed += Time.unscaledDeltaTime;
		if (elapsed >= duration)
		{
			Finish();
		}
		else
		{
			currentColor = Color.Lerp(fromColor, toColor, elapsed / duration);
		}
	}

	private void Finish()
	{
		currentColor = toColor;
		fading = false;
		if (fadeMode == Fade.CLEAR_AFTER_FADE)
		{
			activeFadeType = FadeType.NONE;
			currentColor = Color.clear;
			fadeActive = false;
			fadeCamera.enabled = false;
			fadeCamera.rect = new Rect(0f, 0f, 1f, 1f);
		}
		if (OnFadeComplete != null)
		{
			OnFadeComplete();
		}
	}
}
