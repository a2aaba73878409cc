/*
 * Builds ISkipButtonClient objects from delegates. A null canSkip or canDisplay counts as true,
 * and a null performSkip does nothing.
 */
using System;

public class SkipButtonClientFactory
{
	private class SkipButtonDelegateClient : ISkipButtonClient
	{
		public SkipButtonDelegateClient(Func<bool> canSkip, Func<bool> canDisplay, Action performSkip)
		{
			this.canSkip = canSkip;
			this.canDisplay = canDisplay;
			this.performSkip = performSkip;
		}
		
		/// <summary>
		/// Every client made here reports that it times out.
		/// </summary>
		public bool SkipButtonTimesOut()
		{
			return true;
		}
		
		public bool CanSkip()
		{
			return (canSkip == null || canSkip());
		}
		
		public bool CanDisplay()
		{
			return (canDisplay == null || canDisplay());
		}
		
		public void PerformSkip()
		{
			if (performSkip != null)
			{
				performSkip();
			}
		}
		
		private Func<bool> canSkip;
		private Func<bool> canDisplay;
		private Action performSkip;
	}
	
	public static ISkipButtonClient Create(Func<bool> canSkip, Func<bool> canDisplay, Action performSkip)
	{
		return new SkipButtonDelegateClient(canSkip, canDisplay, performSkip);
	}
	
	/// <summary>
	/// Passes null for canDisplay, so a client made this way always reports that it can be
	/// displayed.
	/// </summary>
	public static ISkipButtonClient Create(Func<bool> canSkip, Action performSkip)
	{
		return new SkipButtonDelegateClient(canSkip, null, performSkip);
	}
}
