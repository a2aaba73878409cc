// The start: the host's part and no more. It builds the "MainMenu" scene, runs the engine's frames until the main menu
// shows, and with --new-game N clicks Play and then save slot N, as a player would, and runs the frames that follow.
using System;
using UnityEngine;

static class Program
{
	const float FrameTime = 1f / 30f;

	static int Main(string[] args)
	{
		MainMenuScene.Build();
		if (!RunUntil(() => UIMainMenu.Instance != null && UIMainMenu.Instance.currentContent == UIMainMenu.Content.Index
			&& UIMainMenu.Instance.GetComponentInChildren<UIMainMenuIndex>() != null, 60f))
		{
			Console.WriteLine("The main menu was not reached.");
			return 1;
		}
		Console.WriteLine("Main menu reached after " + Time.time.ToString("0.0") + " s.");

		int slot = Array.IndexOf(args, "--new-game");
		if (slot >= 0)
		{
			int id = slot + 1 < args.Length ? int.Parse(args[slot + 1]) : 0;
			UIMainMenu.Instance.GetComponentInChildren<UIMainMenuPlayButton>().SendMessage("OnClick");
			RunUntil(() => UIMainMenu.Instance.currentContent == UIMainMenu.Content.ProfileSelect, 5f);
			Console.WriteLine("Page: " + UIMainMenu.Instance.currentContent);
			UIMainMenuSaveDataList list = UIMainMenu.Instance.GetComponentInChildren<UIMainMenuSaveDataList>();
			list.MainButtons[id].SendMessage("OnClick");
			RunUntil(() => false, 2f);
			Console.WriteLine("Save slot " + id + ": " + (UIMainMenu.Instance.SaveDataManager.saveDatas[id].exists ? "new game created" : "empty"));
		}
		return 0;
	}

	static bool RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0f; t < seconds; t += FrameTime)
		{
			EngineLoop.RunFrame(FrameTime);
			if (done())
				return true;
		}
		return done();
	}
}
