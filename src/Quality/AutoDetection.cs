/*
 * Picks starting graphics settings from the hardware. LoadPCDefaults maps the GPU's device and
 * vendor IDs to a tier stored in a Resources asset. It falls back to VRAM for unknown devices and
 * to a built-in preset when the asset is missing, then applies the result. LoadConsoleDefaults
 * applies a fixed preset. Both cut texture size on low system memory and then choose a screen
 * resolution. DetectLegacyQuality separately sorts mobile GPUs by name, and memory by size, into
 * GraphicsQuality and EMemory tiers.
 */
using System;
using UnityEngine;

namespace Quality
{
	public class AutoDetection
	{
		private const string PCI_RESOURCES_FILE = "ScriptableObjects/Quality/PCIData";

		public static void LoadPCDefaults()
		{
			PCITiersSO pCITiersSO = Resources.Load<PCITiersSO>(PCI_RESOURCES_FILE);
			UnityEngine.Debug.Log(string.Format("vendor: {0}\ndevice: {1}\nVRAM: {2}", SystemInfo.graphicsDeviceVendorID, SystemInfo.graphicsDeviceID, SystemInfo.graphicsMemorySize));
			PCI.TierSettings tierSettings;
			if (pCITiersSO != null)
			{
				int tier;
				// TryGetTier takes the device ID before the vendor ID.
				if (pCITiersSO.TryGetTier(SystemInfo.graphicsDeviceID, SystemInfo.graphicsDeviceVendorID, out tier))
				{
					UnityEngine.Debug.Log("classification: " + tier);
					tierSettings = pCITiersSO.GetTierSettings(tier);
				}
				else
				{
					UnityEngine.Debug.Log("pci device lookup failed (unknown device)\nfalling back with VRAM");
					tierSettings = pCITiersSO.GetFallbackSettings(SystemInfo.graphicsMemorySize);
				}
			}
			else
			{
				UnityEngine.Debug.LogWarning("missing PCI resource file ScriptableObjects/Quality/PCIData");
				tierSettings = null;
			}
			SettingsMap settingsMap;
			int fpsCap;
			ResolutionPreference preference;
			if (tierSettings != null)
			{
				// A tier without a Map still applies its FPS cap and resolution preference and
				// uses default(SettingsMap) for everything else.
				settingsMap = ((tierSettings.Map != null) ? tierSettings.Map.Data : default(SettingsMap));
				fpsCap = tierSettings.FpsCap;
				preference = tierSettings.ResolutionPreference;
			}
			else
			{
				// This preset is used only when the PCIData asset cannot be loaded.
				settingsMap = new SettingsMap
				{
					modelDetail = EModelDetail.High,
					particles = EParticles.High,
					postEffects = EPostEffects.High,
					shaderDetail = EShaderDetail.Medium,
					shadows = EShadows.High,
					textureSize = ETextureSize.High
				};
				fpsCap = 60;
				preference = ResolutionPreference.Medium;
			}
			FPSCap.Effective.Value = fpsCap;
			// systemMemorySize is in megabytes, so below 1920 MB textures drop to Low whatever the
			// tier chose.
			if (SystemInfo.systemMemorySize < 1920)
			{
				settingsMap.textureSize = ETextureSize.Low;
			}
			// Water, CPU power and VSync are set here rather than taken from the tier; on PC,
			// VSync is turned off.
			settingsMap.water = EWater.High;
			settingsMap.cpuPower = ECPUPower.Normal;
			BaseEnumCategory<VSync, EVSync>.Effective.EValue = EVSync.DontSync;
			settingsMap.Apply(true);
			// A resolution is picked only while player.quality does not exist. Once Categories has
			// saved settings, the current resolution is left alone.
			if (!Categories.FileCreated())
			{
				AutoDetection.SelectResolution(preference);
			}
		}

		public static void LoadConsoleDefaults()
		{
			SettingsMap settingsMap = new SettingsMap
			{
				modelDetail = EModelDetail.High,
				particles = EParticles.High,
				postEffects = EPostEffects.High,
				shaderDetail = EShaderDetail.Medium,
				shadows = EShadows.Medium,
				textureSize = ETextureSize.High
			};
			// The console preset is 30 FPS with half-rate VSync. Unlike the PC path, it selects
			// the highest resolution on every call.
			int fpsCap = 30;
			ResolutionPreference preference = ResolutionPreference.Highest;
			FPSCap.Effective.Value = fpsCap;
			if (SystemInfo.systemMemorySize < 1920)
			{
				settingsMap.textureSize = ETextureSize.Low;
			}
			settingsMap.water = EWater.High;
			settingsMap.cpuPower = ECPUPower.Normal;
			BaseEnumCategory<VSync, EVSync>.Effective.EValue = EVSync.HalfRate;
			settingsMap.Apply(true);
			AutoDetection.SelectResolution(preference);
		}

		/// <summary>
		/// Chooses the VSync mode whose rate lies within maxVariance of fps. With a 60 Hz refresh
		/// and a variance of 2, fps 30 gives |30 − 30| = 0, so HalfRate. Fps 60 misses half rate by
		/// 30 but gives |60 − 60| = 0, so Sync. Fps 45 matches neither and gives DontSync. Half
		/// rate uses integer division (59 Hz becomes 29) and is tested first, so it wins when both
		/// fit.
		/// </summary>
		public static EVSync GetVsyncCloseToFramerate(int fps, int maxVariance)
		{
			if (Mathf.Abs(Screen.currentResolution.refreshRate / 2 - fps) <= maxVariance)
			{
				return EVSync.HalfRate;
			}
			if (Mathf.Abs(Screen.currentResolution.refreshRate - fps) <= maxVariance)
			{
				return EVSync.Sync;
			}
			return EVSync.DontSync;
		}

		/// <summary>
		/// Medium and any other value fall to the default branch, which takes the resolution
		/// closest to 1280×720.
		/// </summary>
		private static void SelectResolution(ResolutionPreference preference)
		{
			switch (preference)
			{
			case ResolutionPreference.Highest:
				ScreenUtil.ResolutionUtil.SelectHighest();
				break;
			case ResolutionPreference.Lowest:
				ScreenUtil.ResolutionUtil.SelectLowest();
				break;
			default:
				ScreenUtil.ResolutionUtil.SelectClosest(1280, 720);
				break;
			}
		}

		/// <summary>
		/// Classifies by the lowercased GPU name. A family substring picks a branch, then model
		/// numbers are matched as substrings in order, so the first test that matches wins. Any
		/// unrecognized family or model gives HIGH, which is also the starting value. Memory is
		/// tiered from AndroidMemoryHelper.TotalMemory, apart from the GPU.
		/// </summary>
		public static void DetectLegacyQuality(out GraphicsQuality quality, out EMemory memory)
		{
			quality = GraphicsQuality.HIGH;
			memory = EMemory._2GB;
			string deviceName = SystemInfo.graphicsDeviceName.ToLower();
			// For example, "adreno 320" fails the 2xx and 30x tests and matches "320", giving
			// NORMAL.
			if (deviceName.Contains("adreno"))
			{
				if (deviceName.Contains("200") || deviceName.Contains("203") || deviceName.Contains("205"))
				{
					quality = GraphicsQuality.MINIMAL;
				}
				else if (deviceName.Contains("220") || deviceName.Contains("225") || deviceName.Contains("230"))
				{
					quality = GraphicsQuality.MINIMAL;
				}
				else if (deviceName.Contains("302") || deviceName.Contains("305"))
				{
					quality = GraphicsQuality.LOW;
				}
				else if (deviceName.Contains("320") || deviceName.Contains("330"))
				{
					quality = GraphicsQuality.NORMAL;
				}
				else if (deviceName.Contains("420") || deviceName.Contains("430") || deviceName.Contains("530"))
				{
					quality = GraphicsQuality.HIGH;
				}
				else
				{
					UnityEngine.Debug.Log("Unrecognized Adreno GPU: " + SystemInfo.graphicsDeviceName);
					quality = GraphicsQuality.HIGH;
				}
			}
			else if (deviceName.Contains("powervr"))
			{
				if (deviceName.Contains("sgx"))
				{
					// An SGX 544 contains none of these numbers, so it reaches the next test and
					// rates LOW.
					if (deviceName.Contains("520") || deviceName.Contains("530") || deviceName.Contains("531") || deviceName.Contains("535") || deviceName.Contains("540") || deviceName.Contains("545"))
					{
						quality = GraphicsQuality.MINIMAL;
					}
					else if (deviceName.Contains("543") || deviceName.Contains("544"))
					{
						quality = GraphicsQuality.LOW;
					}
					else if (deviceName.Contains("554"))
					{
						quality = GraphicsQuality.NORMAL;
					}
					else
					{
						UnityEngine.Debug.Log("Unrecognized PowerVR GPU: " + SystemInfo.graphicsDeviceName);
						quality = GraphicsQuality.HIGH;
					}
				}
				else if (deviceName.Contains("mbx"))
				{
					quality = GraphicsQuality.MINIMAL;
				}
				else if (deviceName.Contains("g6100"))
				{
					quality = GraphicsQuality.MINIMAL;
				}
				else if (deviceName.Contains("g6200") || deviceName.Contains("g6230"))
				{
					quality = GraphicsQuality.NORMAL;
				}
				else if (deviceName.Contains("g6400") || deviceName.Contains("g6430") || deviceName.Contains("g6630"))
				{
					quality = GraphicsQuality.HIGH;
				}
				else
				{
					UnityEngine.Debug.Log("Unrecognized PowerVR GPU: " + SystemInfo.graphicsDeviceName);
					quality = GraphicsQuality.HIGH;
				}
			}
			else if (deviceName.Contains("tegra"))
			{
				// "nvidia tegra 3" misses these numbers and the exact-name test, then contains "
				// 3", giving MINIMAL. A bare "nvidia tegra" rates HIGH.
				if (deviceName.Contains("600") || deviceName.Contains("650") || deviceName.Contains("2500") || deviceName.Contains("2600"))
				{
					quality = GraphicsQuality.MINIMAL;
				}
				else if (deviceName.Equals("nvidia tegra"))
				{
					quality = GraphicsQuality.HIGH;
				}
				else if (deviceName.Contains(" 3"))
				{
					quality = GraphicsQuality.MINIMAL;
				}
				else if (deviceName.Contains(" 4") || deviceName.Contains("k1") || deviceName.Contains("x1"))
				{
					quality = GraphicsQuality.HIGH;
				}
				else
				{
					UnityEngine.Debug.Log("Unrecognized Tegra GPU: " + SystemInfo.graphicsDeviceName);
					quality = GraphicsQuality.HIGH;
				}
			}
			else if (deviceName.Contains("mali"))
			{
				if (deviceName.Contains("200") || deviceName.Contains("300"))
				{
					quality = GraphicsQuality.MINIMAL;
				}
				else if (deviceName.Contains("400") || deviceName.Contains("450"))
				{
					quality = GraphicsQuality.MINIMAL;
				}
				else if (deviceName.Contains("t604") || deviceName.Contains("t622") || deviceName.Contains("t624") || deviceName.Contains("t628") || deviceName.Contains("t658") || deviceName.Contains("t678"))
				{
					quality = GraphicsQuality.NORMAL;
				}
				else if (deviceName.Contains("t720") || deviceName.Contains("t760"))
				{
					quality = GraphicsQuality.HIGH;
				}
				else
				{
					UnityEngine.Debug.Log("Unrecognized Mali GPU: " + SystemInfo.graphicsDeviceName);
					quality = GraphicsQuality.HIGH;
				}
			}
			else
			{
				UnityEngine.Debug.Log("Unrecognized Device GPU: " + SystemInfo.graphicsDeviceName);
				quality = GraphicsQuality.HIGH;
			}
			// Up to 1024 gives _512MB, up to 2048 gives _1GB, and anything above gives _2GB; for
			// example, 1536 gives _1GB.
			if (AndroidMemoryHelper.TotalMemory <= 1024L)
			{
				memory = EMemory._512MB;
			}
			else if (AndroidMemoryHelper.TotalMemory <= 2048L)
			{
				memory = EMemory._1GB;
			}
			else
			{
				memory = EMemory._2GB;
			}
			UnityEngine.Debug.Log("GPU: " + SystemInfo.graphicsDeviceName + " Quality Data: " + quality);
			UnityEngine.Debug.Log(string.Concat(new object[]
			{
				"Memory: ",
				AndroidMemoryHelper.TotalMemory,
				" Memory Tier: ",
				memory
			}));
		}
	}
}
