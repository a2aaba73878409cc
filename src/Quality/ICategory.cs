using UnityEngine;

namespace Quality
{
public interface ICategory
{
	int Value { get; set; }
    /// <summary>
    /// need access to false to properly serialize booleans and other calculated categories
    /// </summary>
    /// <value><c>true</c> if serialize; otherwise, <c>false</c>.</value>
    bool ShouldSerialize { get; }
	/// <summary>
	/// Locked is get-only, so callers cannot unlock a category through this interface.
	/// </summary>
	bool Locked { get; }
	
	string GetSerialID();
	string GetLocalizedName();
	string GetLocalizedValueName();
	string[] GetLocalizedValueNames();
	int[] GetSelectableValues();


    /// <summary>
    /// Apply is separate from setting Value, so assigning Value alone need not take effect.
    /// </summary>
    void Apply();

}
}
