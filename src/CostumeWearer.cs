/// <summary>
/// The costume the player wears. Changing it takes the old costume's effect off the gameplay
/// character and puts the new one's on.
/// </summary>
public class CostumeWearer
{
	private ICostume currentCostume;

	/// <summary>
	/// The player's character in the level, if spawned.
	/// </summary>
	public Actor GameplayChar { get; set; }

	public ICostume CurrentCostume
	{
		get { return currentCostume; }
		set
		{
			if (currentCostume == value)
			{
				return;
			}
			if (currentCostume != null && GameplayChar != null)
			{
				currentCostume.Deactivate(GameplayChar);
			}
			currentCostume = value;
			if (currentCostume != null && GameplayChar != null)
			{
				currentCostume.Activate(GameplayChar);
			}
		}
	}

	/// <summary>
	/// Wears the costume, the default one for null, and dresses the gameplay character in it.
	/// </summary>
	public void SetCostume(ICostume costume)
	{
		CurrentCostume = costume ?? CostumeDatabase.Default;
		if (GameplayChar != null)
		{
			ICostumeable[] costumeables = GameplayChar.GetComponentsInChildren<ICostumeable>();
			for (int i = 0; i < costumeables.Length; i++)
			{
				costumeables[i].EquipCostume(CurrentCostume);
			}
		}
	}
}
