// Stands in for Unity Serializer's LevelSerializer: the save owner's name, the deserializing flag and the pause hooks.
using System;

public static class LevelSerializer
{
	public static Action PauseGame;
	public static Action ResumeGame;

	public static string PlayerName = string.Empty;

	public static bool IsDeserializing { get; internal set; }
}
