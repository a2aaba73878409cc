// Stand-in for UnityEngine.SocialPlatforms.Impl.LocalUser: the local player of a social platform, never signed in.
namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser
	{
		public bool authenticated
		{
			get { return false; }
		}
	}
}
