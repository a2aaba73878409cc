/*
 * Frame-rate cap quality setting whose value is either -1, meaning uncapped, or a rate of at least
 * 20, and Apply hands it to Application.targetFrameRate. The offered options are -1, four presets
 * and each distinct screen refresh rate of 20 or more, sorted ascending. The setting reports
 * itself locked whenever the effective VSync setting is anything but DontSync.
 */
using UnityEngine;

namespace Quality
{
	/// <summary>
	/// Frame rate cap category. It takes in account non-standard refresh rate.
	/// </summary>
	public class FPSCap : BaseCategory
	{
		private const     int UNCAPPED = -1;
		private const     int MINIMUM  = 20;


		private static FPSCap _effective = new FPSCap ();
		public static FPSCap Effective
		{
			get
			{
				return _effective;
			}

		}

		public
		FPSCap ()
		{
			_value = 60;
			return;
		}

		public override int Value
		{ 
			get
			{
				return _value;
			}

			set
			{
				// Negative input maps to UNCAPPED and anything else is raised to at least MINIMUM,
				// so 0 or 10 become 20 while 75 stays 75.
				_value = value >= 0 ? Mathf.Clamp (value, MINIMUM, int.MaxValue) : UNCAPPED;
				return;
			}

		}

		public override bool ShouldSerialize 
		{
			get
			{ 
				return true; 
			}

		}

		public override bool Locked 
		{
			get
			{ 
				return VSync.Effective.EValue != EVSync.DontSync; 
			}

		}

		public override string GetSerialID ()
		{
			return "fpscap";
		}

		protected override string GetLocID()
		{
			return "QualityCategory8769167"; // "FPS Cap"
		}

		public override string[] GetLocalizedValueNames ()
		{
			int[] selectableValues = GetSelectableValues ();
			var result = new string[selectableValues.Length];
			for (var index = 0; index < selectableValues.Length; index++)
			{
				result [index] = LocalizeValue (selectableValues [index]);
			}

			return result;
		}

		public override string GetLocalizedValueName()
		{
			return LocalizeValue (_value);
		}

		private string LocalizeValue(int value)
		{

			return value >= 0 ? value.ToString() :
				HardcodedLocalizedTextManager.getLocalizedString("QualityCategory23602596","OFF"); // Off/Uncapped
		}
    
		public override int[] GetSelectableValues ()
		{
			var result = new System.Collections.Generic.List<int> ();
			result.Add (UNCAPPED);

			// Add preset values.
			result.Add (24);
			result.Add (30);
			result.Add (60);
			result.Add (120);

			// Add resolutions information.
			Resolution[] allResolutions = Screen.resolutions;
			// Refresh rates below MINIMUM or already in the list are skipped, so a 60 Hz mode adds
			// nothing after the 60 preset.
			foreach (Resolution iterResolution in allResolutions)
				if ((iterResolution.refreshRate >= MINIMUM) && 
				    (!result.Contains (iterResolution.refreshRate)))
					result.Add (iterResolution.refreshRate);

			// Sort the values.
			result.Sort();

			return result.ToArray ();
		}

		public override void Apply()
		{
			// Unity treats a target of -1 as the platform's default frame rate.
			Application.targetFrameRate = _value;

			return;
		}

	}
}
