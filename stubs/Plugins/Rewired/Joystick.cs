// Stand-in for Rewired.Joystick: a gamepad or joystick; it has no motors, so vibration does nothing.
namespace Rewired
{
	public class Joystick : Controller
	{
		internal Joystick(string name) : base(name)
		{
		}

		public bool supportsVibration
		{
			get { return false; }
		}

		public void SetVibration(float leftMotorValue, float rightMotorValue)
		{
		}
	}
}
