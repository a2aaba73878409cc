// The host's part for the first scene, "MainMenu": its boot objects built in code as the scene file would hold them,
// and the prefabs and assets that boot loads from Resources, as plain objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class MainMenuScene
{
	/// <summary>
	/// RunUntil advances the engine by this step each frame, so its 60 s wait for the menu is about
	/// 1800 frames.
	/// </summary>
	public const float FrameTime = 1f / 30f;
	/// <summary>
	/// Each name becomes a child sprite under IntroScreens, and the sprites reach _logoCardImages
	/// in this order.
	/// </summary>
	public static readonly string[] LogoCards = { "Logo_Darkwind", "Headphones", "Logo_NISAmerica", "Logo_Republique" };
	/// <summary>
	/// Three slot buttons are built, with ids 0, 1 and 2, and kept in that order in mainButtons.
	/// </summary>
	public const int SaveSlots = 3;

	public static void Build()
	{
		// The prefab is also registered under its path, so code that loads "Rewired Input Manager"
		// from Resources gets this object.
		GameObject rewiredManager = EngineLoop.NewPrefab("Rewired Input Manager");
		rewiredManager.AddComponent<Rewired.InputManager>();
		EngineLoop.AddResource("Rewired Input Manager", rewiredManager);
		EngineLoop.AddResource("GamepadResources/GlobalConfiguration", ScriptableObject.CreateInstance<RepubRewiredData>());

		// These two prefabs are not registered as resources; AudioInitializer receives them only
		// through its fields, set below.
		GameObject criWareInitializer = EngineLoop.NewPrefab("CriWareLibraryInitializer");
		criWareInitializer.AddComponent<CriWareInitializer>();
		GameObject criAtom = EngineLoop.NewPrefab("CriAtom");
		criAtom.AddComponent<CriAtom>();

		GameObject introSpawner = new GameObject("IntroSpawner");
		// A component added to an inactive object is not awoken, so its serialized field is set
		// first and reactivating then runs its start-up with the prefab already in place.
		introSpawner.SetActive(false);
		Set(introSpawner.AddComponent<IntroSpawner>(), "_mainMenuPrefab", BuildMainMenuPrefab());
		introSpawner.SetActive(true);

		new GameObject("RewiredSpawner").AddComponent<RewiredSpawner>();

		GameObject audioInitializer = new GameObject("AudioInitializer");
		// Same order as for IntroSpawner: both prefab fields are filled before the component
		// wakes.
		audioInitializer.SetActive(false);
		AudioInitializer audio = audioInitializer.AddComponent<AudioInitializer>();
		Set(audio, "_criWareInitializerPrefab", criWareInitializer);
		Set(audio, "_criAtomPrefab", criAtom);
		audioInitializer.SetActive(true);
	}

	/// The main menu shows its title page once the intro logos are over.
	public static bool MainMenuShown
	{
		get
		{
			// GetComponentInChildren skips inactive objects, so this holds only once the Index
			// page, built inactive, has been switched on, not merely when currentContent says
			// Index.
			return UIMainMenu.Instance != null && UIMainMenu.Instance.currentContent == UIMainMenu.Content.Index
				&& UIMainMenu.Instance.GetComponentInChildren<UIMainMenuIndex>() != null;
		}
	}

	/// A click as the NGUI camera sends it to the object under the pointer.
	public static void Click(Component target)
	{
		// SendMessage calls OnClick on every script of that object, as if the pointer had released
		// over it.
		target.SendMessage("OnClick");
	}

	/// Runs frames until the condition holds or the time is up.
	public static bool RunUntil(Func<bool> done, float seconds)
	{
		// The condition is tested after each frame; for 2 s the float sum allows about 60 frames
		// before the final test.
		for (float t = 0f; t < seconds; t += FrameTime)
		{
			EngineLoop.RunFrame(FrameTime);
			if (done())
				return true;
		}
		// With seconds at 0 or below no frame runs and the condition is tested once.
		return done();
	}

	static GameObject BuildMainMenuPrefab()
	{
		GameObject root = EngineLoop.NewPrefab("UIMainMenu");
		UIMainMenu menu = root.AddComponent<UIMainMenu>();

		// All three page objects start inactive, so none of their scripts wake until something
		// activates them.
		GameObject intro = Child(root, "IntroScreens");
		intro.SetActive(false);
		UIIntroScreens introScreens = intro.AddComponent<UIIntroScreens>();
		Set(introScreens, "_logoCardsPanel", intro.AddComponent<UIPanel>());
		Set(introScreens, "_logoLabel", Child(intro, "Label").AddComponent<UILabel>());
		List<UISprite> cards = new List<UISprite>();
		foreach (string card in LogoCards)
		{
			cards.Add(Child(intro, card).AddComponent<UISprite>());
		}
		Set(introScreens, "_logoCardImages", cards);
		Set(menu, "introScreens", introScreens);

		GameObject index = Child(root, "Index");
		index.SetActive(false);
		index.AddComponent<UIPanel>();
		index.AddComponent<UIMainMenuIndex>();
		Child(index, "Button Play").AddComponent<UIMainMenuPlayButton>();

		GameObject profileSelect = Child(root, "ProfileSelect");
		profileSelect.SetActive(false);
		UIMainMenuSaveDataList saveList = profileSelect.AddComponent<UIMainMenuSaveDataList>();
		UIMainMenuLoadButton[] slots = new UIMainMenuLoadButton[SaveSlots];
		for (int i = 0; i < SaveSlots; i++)
		{
			slots[i] = BuildSaveSlot(profileSelect, i);
		}
		Set(saveList, "mainButtons", slots);

		// Each page pairs a Content value with the manager that shows it; ProfileSelect is managed
		// by the save list, not by a component of its own.
		Set(menu, "pages", new[]
		{
			Page(UIMainMenu.Content.Index, index.GetComponent<UIMainMenuIndex>()),
			Page(UIMainMenu.Content.ProfileSelect, saveList)
		});
		return root;
	}

	static UIMainMenuLoadButton BuildSaveSlot(GameObject list, int id)
	{
		GameObject slot = Child(list, "Button Slot " + id);
		slot.AddComponent<BoxCollider>();
		UIMainMenuLoadButton button = slot.AddComponent<UIMainMenuLoadButton>();
		// SetInit gives the button its slot index, the same id as in its name.
		button.SetInit(id);
		GameObject normal = Child(slot, "Normal");
		Child(normal, "Label Percent").AddComponent<UIMainMenuZappingText>();
		Child(normal, "Label NewGame").AddComponent<UIMainMenuZappingText>();
		Child(normal, "Button Delete").AddComponent<UIMainMenuSpriteTurnOn>();
		Set(button, "origamiGraph", Child(slot, "Origami Graph").AddComponent<UIMainMenuOrigamiGraph>());
		return button;
	}

	static UIMainMenu.ContentPage Page(UIMainMenu.Content content, UIMainMenuContentManager manager)
	{
		UIMainMenu.ContentPage page = new UIMainMenu.ContentPage();
		page.content = content;
		page.manager = manager;
		return page;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		// Passing false keeps the child's local transform as created instead of adjusting it to
		// keep a world position.
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// What the inspector would have set on a serialized field.
	static void Set(object target, string field, object value)
	{
		// GetField does not return private fields declared in a base class, so each type up the
		// chain is searched in turn; the first match, nearest the runtime type, is set.
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
		// A field name that matches nowhere fails here while the scene is built, naming the
		// runtime type, rather than leaving the field empty.
		throw new MissingFieldException(target.GetType().Name, field);
	}
}
