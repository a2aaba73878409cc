// Stand-in for Rewired.ActionElementMap: one binding of an action to a controller element.
namespace Rewired
{
	public class ActionElementMap
	{
		private readonly int m_ActionId;
		private readonly Pole m_AxisContribution;
		private readonly int m_ElementIdentifierId;
		private readonly string m_ElementIdentifierName;

		internal ActionElementMap(int actionId, Pole axisContribution, int elementIdentifierId, string elementIdentifierName)
		{
			m_ActionId = actionId;
			m_AxisContribution = axisContribution;
			m_ElementIdentifierId = elementIdentifierId;
			m_ElementIdentifierName = elementIdentifierName;
		}

		public int actionId
		{
			get { return m_ActionId; }
		}

		public Pole axisContribution
		{
			get { return m_AxisContribution; }
		}

		public int elementIdentifierId
		{
			get { return m_ElementIdentifierId; }
		}

		public string elementIdentifierName
		{
			get { return m_ElementIdentifierName; }
		}
	}
}
