// Stand-in for Rewired.Data.Mapping.HardwareJoystickMap: the hardware definition of one joystick model, its name and elements.
using System;
using System.Collections.Generic;

namespace Rewired.Data.Mapping
{
	public class HardwareJoystickMap
	{
		private readonly Guid m_Guid;
		private readonly string m_ControllerName;
		private readonly List<ControllerElementIdentifier> m_ElementIdentifiers;

		internal HardwareJoystickMap(Guid guid, string controllerName, IEnumerable<ControllerElementIdentifier> elementIdentifiers)
		{
			m_Guid = guid;
			m_ControllerName = controllerName;
			m_ElementIdentifiers = new List<ControllerElementIdentifier>(elementIdentifiers);
		}

		internal Guid Guid
		{
			get { return m_Guid; }
		}

		public string ControllerName
		{
			get { return m_ControllerName; }
		}

		public ControllerElementIdentifier GetElementIdentifier(int elementIdentifierId)
		{
			return m_ElementIdentifiers.Find(e => e.id == elementIdentifierId);
		}
	}
}
