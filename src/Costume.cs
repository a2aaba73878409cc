/*
 * Base costume whose activation hooks do nothing; subclasses override them. Title and Description
 * are resolved from their localization IDs on every read.
 */
using UnityEngine;

public class Costume : ICostume
{
	private string cue = string.Empty;

	public string ID { get; set; }

	/// <summary>
	/// The ID is passed as both arguments to the lookup.
	/// </summary>
	public string Title { get { return HardcodedLocalizedTextManager.getLocalizedString(TitleLOCID, TitleLOCID); } }
	public string TitleLOCID { get; set; }
	public string Description { get { return HardcodedLocalizedTextManager.getLocalizedString(DescriptionLOCID, DescriptionLOCID); } }
	public string DescriptionLOCID { get; set; }
	public string Cue { get { return cue; } set { cue = value; } }


	public virtual void Activate( Actor actor )
	{

	}

	public virtual void Deactivate( Actor actor )
	{

	}

	/// <summary>
	/// Removal is allowed unless a subclass overrides this.
	/// </summary>
	public virtual bool CanBeRemoved( Actor actor )
	{
		return true;
	}
}
