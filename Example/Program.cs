// The start: the host's part and no more. It builds the "MainMenu" scene, runs the engine's frames until the main menu
// shows, and with --new-game N clicks Play and then save slot N, as a player would, and runs the frames that follow.
// Then it ends the process, as quitting the player does, whatever threads the game has started.
using System;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		Environment.Exit(Start(args));
	}

	static int Start(string[] args)
	{
		MainMenuScene.Build();
		if (!MainMenuScene.RunUntil(() => MainMenuScene.MainMenuShown, 60f))
		{
			Console.WriteLine("The main menu was not reached.");
			return 1;
		}
		Console.WriteLine("Main menu reached after " + Time.time.ToString("0.0") + " s.");

		int option = Array.IndexOf(args, "--new-game");
		if (option >= 0)
		{
			int slot = option + 1 < args.Length ? int.Parse(args[option + 1]) : 0;
			UIMainMenu menu = UIMainMenu.Instance;
			MainMenuScene.Click(menu.GetComponentInChildren<UIMainMenuPlayButton>());
			MainMenuScene.RunUntil(() => menu.currentContent == UIMainMenu.Content.ProfileSelect, 5f);
			Console.WriteLine("Page: " + menu.currentContent);
			MainMenuScene.Click(menu.GetComponentInChildren<UIMainMenuSaveDataList>().MainButtons[slot]);
			MainMenuScene.RunUntil(() => false, 2f);
			Console.WriteLine("Page: " + menu.currentContent);
			Console.WriteLine("Save slot " + slot + ": " + (menu.SaveDataManager.saveDatas[slot].exists ? "a game" : "empty")
				+ ", in " + Application.persistentDataPath);
		}
		return 0;
	}
}
