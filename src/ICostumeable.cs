/// <summary>
/// A part of a character that changes its look with the costume.
/// </summary>
public interface ICostumeable
{
	void EquipCostume(ICostume costume);
}
