// Stand-in for Rewired.ControllerMap: a controller's bindings in one map category, which can be switched on and off.
using System.Collections.Generic;

namespace Rewired
{
	public class ControllerMap
	{
		private readonly string m_CategoryName;
		private readonly List<ActionElementMap> m_ElementMaps;

		internal ControllerMap(string categoryName, IEnumerable<ActionElementMap> elementMaps)
		{
			m_CategoryName = categoryName;
			m_ElementMaps = new List<ActionElementMap>(elementMaps);
			enabled = true;
		}

		public bool enabled { get; set; }

		public string categoryName
		{
			get { return m_CategoryName; }
		}

		public ActionElementMap[] GetElementMapsWithAction(int actionId)
		{
			return m_ElementMaps.FindAll(m => m.actionId == actionId).ToArray();
		}

		public bool ContainsAction(string actionName)
		{
			// Rewired gives -1 for an unknown action name; this stub's ReInput hands such a name a
			// new id instead.
			int actionId = ReInput.mapping.GetActionId(actionName);
			return m_ElementMaps.Exists(m => m.actionId == actionId);
		}
	}
}
