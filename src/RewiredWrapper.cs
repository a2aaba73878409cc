/*
 * Singleton that owns the Rewired input manager, the player named "Hope", the global and rumble
 * configuration assets, and one shared RumbleThread. Init creates it only on PC, Mac or PS4 and
 * only when no instance exists; Awake then loads the input manager prefab, the player and the
 * configuration. Static helpers enable and disable Hope's controller maps by name, and can delay
 * an enable until a button is released by means of per-map coroutines. Update keeps
 * LastActiveJoystick current and raises OnActiveJoystickChanged when it changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using System;

public class RewiredWrapper : MonoBehaviour
{
	public const PlatformVersioningSystem.BuildPlatformFlags GamepadSupportedPlatforms = PlatformVersioningSystem.BuildPlatformFlags.PC | PlatformVersioningSystem.BuildPlatformFlags.MAC | PlatformVersioningSystem.BuildPlatformFlags.PS4;
	
	/// <summary>
	/// Static, so one rumble thread outlives any single wrapper instance; Init creates and starts
	/// it only once.
	/// </summary>
	private static RumbleThread Rumble;
	
	private InputManager inputManager;
	private Player hope;
	private RepubRewiredData data;
	private IRumbleFeatures rumbleData;
	private Controller lastActiveJoystick;
	/// <summary>
	/// Holds at most one pending enable-on-release coroutine per map name; while one is pending,
	/// EnableMap ignores that map.
	/// </summary>
	private Dictionary<string, Coroutine> runningCoroutines = new Dictionary<string, Coroutine>();
	
	public static RewiredWrapper Instance
	{
		get;
		private set;
	}
	
	public static void Init()
	{
		if (PlatformVersioningSystem.BuildPlatformUtil.ShouldExistOnPlatform(PlatformVersioningSystem.BuildPlatformFlags.PC | PlatformVersioningSystem.BuildPlatformFlags.MAC | PlatformVersioningSystem.BuildPlatformFlags.PS4,
			PlatformVersioningSystem.BuildPlatformUtil.GetPlatform()) && !Instance)
		{
			GameObject gameObject = new GameObject("RewiredWrapper");
			// AddComponent runs Awake before Instance is assigned, so static accessors such as
			// Hope return null during Awake.
			Instance = gameObject.AddComponent<RewiredWrapper>();

			if (Rumble == null)
			{
				Rumble = new RumbleThread();
				Rumble.Start();
			}
		}
	}

	public static void EnableMapOnButtonRelease(string map, string button)
	{
		if (Instance && !Instance.runningCoroutines.ContainsKey(map))
		{
			Instance.runningCoroutines[map] = Instance.StartCoroutine(Instance.EnableMapOnButtonReleaseRoutine(map, button));
		}
	}

	public static void StopEnableMap(string map)
	{
		if (Instance)
		{
			Instance.StopRoutine(map);
		}
	}
	
	public static void EnableMap(string map, bool enable = true)
	{
		if (!enable)
		{
			DisableMap(map);
			return;
		}

		// While a release wait is pending for this map, a direct enable is skipped, so the map
		// stays off until the button is released.
		if (Instance && Instance.hope != null && !Instance.runningCoroutines.ContainsKey(map))
		{
			Instance.hope.controllers.maps.SetMapsEnabled(true, map);
		}
	}
	
	public static void DisableMap(string map)
	{
		if (Instance)
		{
			if (Instance.hope != null)
			{
				Instance.hope.controllers.maps.SetMapsEnabled(false, map);
			}

			// Disabling also cancels any pending enable-on-release for the map.
			Instance.StopRoutine(map);
		}
	}

	public static void PostRumbleRequest(IRumbleRequest request)
	{
		if (Rumble != null)
		{
			Rumble.PostRequest(request);
		}
	}
	
	public InputManager InputManager
	{
		get { return inputManager; }
	}

	public static Player Hope
	{
		get { return Instance ? Instance.hope : null; }
	}
	
	public RepubRewiredData Configuration
	{
		get { return data; }
	}
	
	public IRumbleFeatures RumbleConfiguration
	{
		get { return rumbleData; }
	}
	
	public event Action<Controller> OnActiveJoystickChanged;
	
	public Controller LastActiveJoystick
	{
		get
		{
			return lastActiveJoystick;
		}

		private set
		{
			// Null and unchanged values are ignored, so the event fires only on a real switch and
			// a known joystick is kept when none is active.
			if (value != lastActiveJoystick && value != null)
			{
				lastActiveJoystick = value;

				if (OnActiveJoystickChanged != null)
				{
					OnActiveJoystickChanged(lastActiveJoystick);
				}
			}
		}
	}
	
	protected void Awake()
	{
		// Unity's null check on inputManager keeps the prefab from loading twice.
		if(!inputManager)
		{
			GameObject prefab;

			// PS4 builds for the SCEJ region load a separate input manager prefab; all other
			// builds use the default one.
			if (PlatformVersioningSystem.BuildPlatformUtil.GetPlatform() == PlatformVersioningSystem.BuildPlatform.PS4
				&& RegionVersioningSystem.RegionVersionInstance.GetRegion() == RegionVersioningSystem.BuildRegion.SCEJ)
			{
				prefab = Resources.Load<GameObject>("Rewired Input Manager PS4 SCEJ");
			}
			else
			{
				prefab = Resources.Load<GameObject>("Rewired Input Manager");
			}

			if (prefab)
			{
				GameObject gamepadManager = Instantiate(prefab) as GameObject;
				Radical.SetParent(gamepadManager, gameObject);
				inputManager = gamepadManager.GetComponent<Rewired.InputManager>();
				hope = Rewired.ReInput.players.GetPlayer("Hope");

				if (hope == null)
				{
					Debug.LogError("[RewiredWrapper] Could not get a reference to player input!", gameObject);
				}
			}
			else
			{
				Debug.LogError("[RewiredWrapper] Could not load input manager prefab!", gameObject);
			}
			
			data = Resources.Load<RepubRewiredData>("GamepadResources/GlobalConfiguration");

			if (data == null)
			{
				Debug.LogError("[RewiredWrapper] Could not load global configuration data!", gameObject);
			}

			LoadRumbleConfiguration();

			// Assigned to the field directly, so no OnActiveJoystickChanged is raised at startup.
			lastActiveJoystick = hope.controllers.GetController<Joystick>(0);
		}
	}
	
	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void LoadRumbleConfiguration()
	{
		switch (PlatformVersioningSystem.BuildPlatformUtil.GetPlatform())
		{
			case PlatformVersioningSystem.BuildPlatform.PC:
			case PlatformVersioningSystem.BuildPlatform.PS4:
				// Only PC and PS4 get the dual-motor asset; other platforms, or a missing asset,
				// fall back to DefaultRumblefeatures.
				rumbleData = Resources.Load<DualMotorRumbleFeatures>("GamepadResources/DualMotorRumbleFeatures");
				break;
		}

		if (rumbleData == null)
		{
			rumbleData = new DefaultRumblefeatures();
		}
	}
	
	private void Update()
	{
		// Prefers the most recently used joystick and falls back to joystick 0 only while none has
		// been recorded.
		LastActiveJoystick = hope.controllers.GetLastActiveController<Joystick>();

		if (lastActiveJoystick == null)
		{
			LastActiveJoystick = hope.controllers.GetController<Joystick>(0);
		}
	}
	
	private IEnumerator EnableMapOnButtonReleaseRoutine(string map, string button)
	{
		do
		{
			// Always waits at least one frame, then keeps waiting while the button is held and on
			// its release frame, so the map is enabled on the frame after release.
			yield return null;
		}
		while (hope != null && (hope.GetButton(button) || hope.GetButtonUp(button)));
		
		if (hope != null)
		{
			Instance.hope.controllers.maps.SetMapsEnabled(true, map);
		}

		// Removes this map's entry so EnableMap and later release waits work again.
		StopRoutine(map);
	}

	private void StopRoutine(string key)
	{
		if (runningCoroutines.ContainsKey(key))
		{
			StopCoroutine(runningCoroutines[key]);
			runningCoroutines.Remove(key);
		}
	}
}
