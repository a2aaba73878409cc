// Stand-in for UnityEngine.FullScreenMovieScalingMode: how a full-screen movie is scaled.
namespace UnityEngine
{
	public enum FullScreenMovieScalingMode
	{
		None,
		AspectFit,
		AspectFill,
		Fill
	}
}
