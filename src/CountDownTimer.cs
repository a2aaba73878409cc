namespace Util
{
	/// <summary>
	/// Counts TimeLeft down while Running; Update reports the call on which it runs out.
	/// </summary>
	public struct CountDownTimer
	{
		public float TimeLeft { get; set; }
		public bool Running { get; set; }

		/// <summary>
		/// True once, on the call that brings TimeLeft to zero; the timer stops there.
		/// </summary>
		public bool Update(float deltaTime)
		{
			if (!Running)
			{
				return false;
			}
			TimeLeft -= deltaTime;
			if (TimeLeft <= 0f)
			{
				TimeLeft = 0f;
				Running = false;
				return true;
			}
			return false;
		}
	}
}
