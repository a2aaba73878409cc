/*
 * Layer names are turned into indices once, when the class is first used, through
 * LayerMask.NameToLayer, and bit masks for raycasts, sight checks and rendering are built from
 * them. Bit 0, Unity's Default layer, is part of the navigation and visible masks. Actor sight and
 * autoswitch reuse the navigation mask, and player sight also counts interactive objects.
 */
using UnityEngine;

/// <summary>
/// The game's physics and render layers. "Address" members are layer indices; the others are
/// masks of layer bits.
/// </summary>
public static class RepubliqueCollision
{
	private static readonly int PlayerAddress = LayerMask.NameToLayer("Player");
	public static readonly int NpcAddress = LayerMask.NameToLayer("NPC");
	private static readonly int EnvironmentAddress = LayerMask.NameToLayer("Environment");
	private static readonly int NavBlockerAddress = LayerMask.NameToLayer("NavBlocker");
	private static readonly int InteractiveObjectAddress = LayerMask.NameToLayer("InteractiveObject");
	private static readonly int FSMaterialAddress = LayerMask.NameToLayer("FSMaterial");
	public static readonly int VisibleAddress = LayerMask.NameToLayer("Visible");
	private static readonly int VisibleNetAddress = LayerMask.NameToLayer("VisibleNet");
	private static readonly int MapGeometryAddress = LayerMask.NameToLayer("MapGeometry");
	private static readonly int GuiAddress = LayerMask.NameToLayer("GUI");
	public static readonly int TouchAreaAddress = LayerMask.NameToLayer("TouchArea");
	public static readonly int ClickBlockAddress = LayerMask.NameToLayer("ClickBlock");

	/// <summary>
	/// NameToLayer gives -1 for an unknown name, and C# masks the shift count to five bits, so 1
	/// &lt;&lt; -1 sets bit 31.
	/// </summary>
	public static readonly int PlayerLayer = 1 << PlayerAddress;
	public static readonly int NPCLayer = 1 << NpcAddress;
	public static readonly int ActorLayers = PlayerLayer | NPCLayer;
	// The walls and floors that characters walk on and bump into.
	public static readonly int NavigationCollisionLayers = (1 << 0) | (1 << EnvironmentAddress);
	public static readonly int InteractiveObjectLayers = 1 << InteractiveObjectAddress;
	public static readonly int FSMaterialLayer = 1 << FSMaterialAddress;
	public static readonly int BlockActorSightLayers = NavigationCollisionLayers;
	public static readonly int BlockPlayerSightLayers = NavigationCollisionLayers | InteractiveObjectLayers;
	public static readonly int BlockAutoswitchLayers = NavigationCollisionLayers;
	/// <summary>
	/// Default, Environment, Player, NPC, InteractiveObject and Visible: the layers the game's view
	/// includes.
	/// </summary>
	public static readonly int VisibleGameLayers = (1 << 0) | (1 << EnvironmentAddress) | ActorLayers | InteractiveObjectLayers | (1 << VisibleAddress);
	public static readonly int VisibleNetLayers = 1 << VisibleNetAddress;
	public static readonly int MapGeometryLayer = 1 << MapGeometryAddress;
	public static readonly int GuiLayer = 1 << GuiAddress;

	public static bool IsGameObjectOnLayer(GameObject gameObject, int layerMask)
	{
		// The object's layer index becomes a bit and is tested against the mask; for example,
		// layer 8 with a mask of 256 gives true, and a null object gives false.
		return gameObject != null && (layerMask & (1 << gameObject.layer)) != 0;
	}

	/// <summary>
	/// What blocks an actor walking straight; nav blockers count only when asked for.
	/// </summary>
	public static int GetActorStraightPathTestLayers(bool testNavblockers)
	{
		// With testNavblockers true, the NavBlocker bit joins Default and Environment; otherwise
		// only those two block.
		return testNavblockers ? NavigationCollisionLayers | (1 << NavBlockerAddress) : NavigationCollisionLayers;
	}
}
