// Stand-in for Rewired.Data.UserData: the design-time map categories, joystick layouts and joystick maps; empty, as none ship.
using System;
using System.Collections.Generic;
using Rewired.Data.Mapping;
using UnityEngine;

namespace Rewired.Data
{
	[Serializable]
	public class UserData
	{
		[SerializeField]
		private List<int> mapCategoryIds = new List<int>();
		[SerializeField]
		private List<int> joystickLayoutIds = new List<int>();
		[SerializeField]
		private List<ControllerMap_Editor> joystickMaps = new List<ControllerMap_Editor>();

		public int[] GetMapCategoryIds()
		{
			return mapCategoryIds.ToArray();
		}

		public int[] GetJoystickLayoutIds()
		{
			return joystickLayoutIds.ToArray();
		}

		public ControllerMap_Editor GetJoystickMap(int categoryId, Guid joystickGuid, int layoutId)
		{
			return joystickMaps.Find(m => m.categoryId == categoryId && m.layoutId == layoutId && m.joystickGuid == joystickGuid);
		}
	}
}
