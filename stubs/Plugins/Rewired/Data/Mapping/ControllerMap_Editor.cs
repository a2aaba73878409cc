// Stand-in for Rewired.Data.Mapping.ControllerMap_Editor: a design-time joystick map of one category and layout.
using System;
using System.Collections.Generic;

namespace Rewired.Data.Mapping
{
	public class ControllerMap_Editor
	{
		private readonly int m_CategoryId;
		private readonly int m_LayoutId;
		private readonly Guid m_JoystickGuid;
		private readonly List<ActionElementMap> m_ActionElementMaps;

		internal ControllerMap_Editor(int categoryId, int layoutId, Guid joystickGuid, IEnumerable<ActionElementMap> actionElementMaps)
		{
			m_CategoryId = categoryId;
			m_LayoutId = layoutId;
			m_JoystickGuid = joystickGuid;
			m_ActionElementMaps = new List<ActionElementMap>(actionElementMaps);
		}

		internal int categoryId
		{
			get { return m_CategoryId; }
		}

		internal int layoutId
		{
			get { return m_LayoutId; }
		}

		internal Guid joystickGuid
		{
			get { return m_JoystickGuid; }
		}

		public IList<ActionElementMap> ActionElementMaps
		{
			get { return m_ActionElementMaps.AsReadOnly(); }
		}
	}
}
