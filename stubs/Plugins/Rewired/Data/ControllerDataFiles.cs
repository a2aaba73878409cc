// Stand-in for Rewired.Data.ControllerDataFiles: the hardware definitions of known joysticks; empty, as none ship.
using System;
using System.Collections.Generic;
using Rewired.Data.Mapping;
using UnityEngine;

namespace Rewired.Data
{
	[Serializable]
	public class ControllerDataFiles
	{
		[SerializeField]
		private List<HardwareJoystickMap> joystickMaps = new List<HardwareJoystickMap>();

		public HardwareJoystickMap GetHardwareJoystickMap(Guid joystickGuid)
		{
			return joystickMaps.Find(m => m.Guid == joystickGuid);
		}
	}
}
