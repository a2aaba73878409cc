/*
 * Picks a display resolution from those the screen reports. Only sizes of at least 1024x576 are
 * kept, sorted by ResolutionComparer so the first is smallest and the last largest. SelectHighest,
 * SelectLowest and SelectClosest each rebuild that list and apply their choice with
 * Screen.SetResolution, keeping the current fullscreen mode. When no reported size meets the
 * minimum, none of them changes anything.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Choosing among the display's resolutions.
/// </summary>
public static class ScreenUtil
{
	/// <summary>
	/// Orders resolutions by width, then height, smallest first.
	/// </summary>
	public class ResolutionComparer : IComparer<Resolution>
	{
		public int Compare(Resolution a, Resolution b)
		{
			// Width decides first, so 1280x1024 sorts before 1366x768.
			return a.width != b.width ? a.width.CompareTo(b.width) : a.height.CompareTo(b.height);
		}
	}

	public static class ResolutionUtil
	{
		public const int MinimumWidth = 1024;
		public const int MinimumHeight = 576;

		public static bool IsSupportedByGame(Resolution resolution)
		{
			return resolution.width >= MinimumWidth && resolution.height >= MinimumHeight;
		}

		public static bool ResolutionsAreEqualSize(Resolution a, Resolution b)
		{
			return a.width == b.width && a.height == b.height;
		}

		public static void SelectHighest()
		{
			List<Resolution> supported = GetSupportedResolutions();
			if (supported.Count > 0)
			{
				Select(supported[supported.Count - 1]);
			}
		}

		public static void SelectLowest()
		{
			List<Resolution> supported = GetSupportedResolutions();
			if (supported.Count > 0)
			{
				Select(supported[0]);
			}
		}

		/// <summary>
		/// The supported resolution nearest in size to width x height.
		/// </summary>
		public static void SelectClosest(int width, int height)
		{
			List<Resolution> supported = GetSupportedResolutions();
			if (supported.Count == 0)
			{
				return;
			}
			Resolution closest = supported[0];
			// Only a strictly smaller distance replaces the choice, so a tie keeps the earlier,
			// smaller resolution.
			int closestDistance = int.MaxValue;
			for (int i = 0; i < supported.Count; ++i)
			{
				// Example: asking for 1900x1000 gives 1920x1080 a distance of 20+80=100 and
				// 1600x900 one of 300+100=400, so 1920x1080 is chosen.
				int distance = Mathf.Abs(supported[i].width - width) + Mathf.Abs(supported[i].height - height);
				if (distance < closestDistance)
				{
					closest = supported[i];
					closestDistance = distance;
				}
			}
			Select(closest);
		}

		private static List<Resolution> GetSupportedResolutions()
		{
			// Both sides must meet their minimum, so 1280x540 is dropped.
			List<Resolution> supported = new List<Resolution>(Screen.resolutions).FindAll(IsSupportedByGame);
			supported.Sort(new ResolutionComparer());
			return supported;
		}

		private static void Select(Resolution resolution)
		{
			Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
		}
	}
}
