/*
 * Disable takes one request on each AbcController input block chosen in the constructor, and
 * Reenable releases them. The only state the two calls share is the four requesters: each is
 * created on its first Disable and then kept for later calls.
 */
namespace Util
{
	/// <summary>
	/// Holds one request on each of the chosen AbcController input blocks while disabled.
	/// </summary>
	public class InputDisabler
	{
		private readonly bool disableCameraInput;
		private readonly bool disableHopeInput;
		private readonly bool disableFindHopeButton;
		private readonly bool disableOMNIToggle;

		private SafeRequester cameraInputRequester;
		private SafeRequester hopeInputRequester;
		private SafeRequester findHopeButtonRequester;
		private SafeRequester omniToggleRequester;

		public InputDisabler(bool disableCameraInput, bool disableHopeInput, bool disableFindHopeButton, bool disableOMNIToggle)
		{
			this.disableCameraInput = disableCameraInput;
			this.disableHopeInput = disableHopeInput;
			this.disableFindHopeButton = disableFindHopeButton;
			this.disableOMNIToggle = disableOMNIToggle;
		}

		/// <summary>
		/// Takes the requests; a second call before Reenable takes none.
		/// </summary>
		public void Disable()
		{
			AbcController abc = AbcController.Instance;
			// With no controller instance, no request is taken and no requester is created, so a
			// later Reenable releases nothing.
			if (abc == null)
			{
				return;
			}
			if (disableCameraInput)
			{
				// The requester is built from the block of whichever controller is current on the
				// first Disable, and every later call reuses it.
				cameraInputRequester = cameraInputRequester ?? new SafeRequester(abc.DisableCameraInput);
				cameraInputRequester.Request();
			}
			if (disableHopeInput)
			{
				hopeInputRequester = hopeInputRequester ?? new SafeRequester(abc.DisableHopeInput);
				hopeInputRequester.Request();
			}
			if (disableFindHopeButton)
			{
				findHopeButtonRequester = findHopeButtonRequester ?? new SafeRequester(abc.DisableFindHopeButton);
				findHopeButtonRequester.Request();
			}
			if (disableOMNIToggle)
			{
				omniToggleRequester = omniToggleRequester ?? new SafeRequester(abc.DisableOMNIToggle);
				omniToggleRequester.Request();
			}
		}

		public void Reenable()
		{
			// A null requester means its block was not chosen, or no Disable has yet reached it.
			if (cameraInputRequester != null)
			{
				cameraInputRequester.Release();
			}
			if (hopeInputRequester != null)
			{
				hopeInputRequester.Release();
			}
			if (findHopeButtonRequester != null)
			{
				findHopeButtonRequester.Release();
			}
			if (omniToggleRequester != null)
			{
				omniToggleRequester.Release();
			}
		}
	}
}
