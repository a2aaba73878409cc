// Stand-in for Tortavel's Blueprint 3DS puzzle engine: no puzzle is played here, so no level is ever completed.
using System;

namespace Tortavel.Blueprint3DS
{
	public static class Engine
	{
		public static event Action LevelCompleted;
	}
}
