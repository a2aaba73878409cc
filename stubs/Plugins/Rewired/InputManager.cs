// Stand-in for Rewired.InputManager: the component that holds the input system's design-time data; none ships, so its data is empty.
using Rewired.Data;
using UnityEngine;

namespace Rewired
{
	public class InputManager : MonoBehaviour
	{
		[SerializeField]
		private UserData _userData = new UserData();
		[SerializeField]
		private ControllerDataFiles _dataFiles = new ControllerDataFiles();

		public UserData userData
		{
			get { return _userData; }
		}

		public ControllerDataFiles dataFiles
		{
			get { return _dataFiles; }
		}
	}
}
