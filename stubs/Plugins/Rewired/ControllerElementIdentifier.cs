// Stand-in for Rewired's element identifier: the id and name of one button or axis of a controller.
namespace Rewired
{
	public class ControllerElementIdentifier
	{
		private readonly int m_Id;
		private readonly string m_Name;

		internal ControllerElementIdentifier(int id, string name)
		{
			m_Id = id;
			m_Name = name;
		}

		public int id
		{
			get { return m_Id; }
		}

		public string name
		{
			get { return m_Name; }
		}
	}
}
