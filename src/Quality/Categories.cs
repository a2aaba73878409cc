/*
 * Owns the fixed list of quality categories and moves their values between the engine and disk.
 * Applying first selects the Unity quality level named by the platform prefix plus the shadow
 * postfix, then calls each category's Apply in list order. Values are saved to and loaded from
 * player.quality through ES2, as a map from serial ID to int. Loading also applies them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Quality
{
	public static class Categories
	{
		/// <summary>
		/// This order is the order in which Apply, Serialize and Deserialize visit the categories.
		/// </summary>
		private static readonly ICategory[] all = new ICategory[]
		{
			BaseEnumCategory<VSync, EVSync>.Effective,
			FPSCap.Effective,
			BaseEnumCategory<Shadows, EShadows>.Effective,
			BaseEnumCategory<Water, EWater>.Effective,
			BaseEnumCategory<Particles, EParticles>.Effective,
			BaseEnumCategory<PostEffects, EPostEffects>.Effective,
			BaseEnumCategory<ModelDetail, EModelDetail>.Effective,
			BaseEnumCategory<TextureSize, ETextureSize>.Effective,
			BaseEnumCategory<ShaderDetail, EShaderDetail>.Effective,
			BaseEnumCategory<CPUPower, ECPUPower>.Effective
		};

		public static ICategory[] All
		{
			get
			{
				return Categories.all;
			}
		}

		public static void Apply(SettingsMap settings, bool applyExpensiveChanges = true)
		{
			settings.Apply(applyExpensiveChanges);
		}

		public static void Apply(bool applyExpensiveChanges = true)
		{
			Categories.ApplyToEngine(applyExpensiveChanges);
		}

		private static void ApplyToEngine(bool applyExpensiveChanges)
		{
			Categories.ApplyQualitySetting(applyExpensiveChanges);
			for (int i = 0; i < Categories.all.Length; i++)
			{
				Categories.all[i].Apply();
			}
		}

		private static void ApplyQualitySetting(bool applyExpensiveChanges)
		{
			int qualitySetting = Categories.GetQualitySetting();
			// IndexOf returns -1 when no level has that name, and then the quality level is left
			// unchanged. On mobile the name searched for is "MO_" plus the shadow postfix.
			if (qualitySetting >= 0)
			{
				QualitySettings.SetQualityLevel(qualitySetting, applyExpensiveChanges);
			}
		}

		private static int GetQualitySetting()
		{
			return Categories.GetQualitySetting(Categories.GetQualitySettingName());
		}

		private static int GetQualitySetting(string searchFor)
		{
			int result = -1;
			string[] names = QualitySettings.names;
			result = Array.IndexOf<string>(names, searchFor);
			return result;
		}

		private static string GetPlatformPrefix()
		{
			string result;
			if (PlatformVersioningSystem.BuildPlatformUtil.IsMobilePlatform())
			{
				result = "MO_";
			}
			else
			{
				result = "PC_";
			}
			return result;
		}

		private static string GetQualitySettingName()
		{
			return Categories.GetPlatformPrefix() + Shadows.GetQualitySettingPostFix();
		}

		private static string GetSaveFilePath()
		{
			return "player.quality";
		}

		public static void SaveToDisk()
		{
			try
			{
				// Only IOException is caught here; other exceptions reach the caller.
				ES2.Save<string, int>(Categories.Serialize(), Categories.GetSaveFilePath());
			}
			catch (IOException ex)
			{
				UnityEngine.Debug.LogError(string.Concat(new string[]
				{
					"Exception ",
					ex.Message,
					" caught. Failed to save file ",
					Categories.GetSaveFilePath()
				}));
			}
		}

		public static bool FileCreated()
		{
			return ES2.Exists(Categories.GetSaveFilePath());
		}

		public static void LoadSaved()
		{
			// With no file, nothing is loaded or applied and the current values stay.
			if (Categories.FileCreated())
			{
				try
				{
					Dictionary<string, int> dictionary = ES2.LoadDictionary<string, int>(Categories.GetSaveFilePath());
					if (dictionary != null)
					{
						Categories.Deserialize(dictionary);
						Categories.ApplyToEngine(true);
					}
				}
				catch (IOException ex)
				{
					// A file that cannot be read is deleted, so later loads skip it until a save
					// writes it again.
					UnityEngine.Debug.LogError("Exception " + ex.Message + " caught. Deleting " + Categories.GetSaveFilePath());
					ES2.Delete(Categories.GetSaveFilePath());
				}
			}
		}

		public static Dictionary<string, int> Serialize()
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>();
			for (int i = 0; i < Categories.all.Length; i++)
			{
				// Categories with an empty serial ID are skipped. Two categories sharing one ID
				// would make Add throw.
				if (Categories.all[i].ShouldSerialize)
				{
					dictionary.Add(Categories.all[i].GetSerialID(), Categories.all[i].Value);
				}
			}
			return dictionary;
		}

		public static void Deserialize(Dictionary<string, int> dict)
		{
			for (int i = 0; i < Categories.all.Length; i++)
			{
				int value;
				// A key missing from the file leaves that category's value as it is, and keys no
				// category uses are ignored.
				if (Categories.all[i].ShouldSerialize && dict.TryGetValue(Categories.all[i].GetSerialID(), out value))
				{
					Categories.all[i].Value = value;
				}
			}
		}
	}
}
