using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// What a scene file and the player would do for a test: inspector values and frames.
static class TestScene
{
	public static void SetField(object target, string name, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
		throw new MissingFieldException(target.GetType().Name, name);
	}

	public static void Run(float seconds, float deltaTime = 1f / 64f)
	{
		int frames = (int)Math.Round(seconds / deltaTime);
		for (int i = 0; i < frames; i++)
			EngineLoop.RunFrame(deltaTime);
	}

	// A fresh Application.persistentDataPath for a test that saves something.
	public static string FreshDataPath()
	{
		string path = Path.Combine(Path.GetTempPath(), "ac-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", path);
		return path;
	}
}
