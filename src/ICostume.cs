/// <summary>
/// An outfit the player can wear: its names and what wearing it changes on the actor.
/// </summary>
public interface ICostume
{
	string ID { get; }
	string Title { get; }
	string TitleLOCID { get; }
	string Description { get; }
	string DescriptionLOCID { get; }
	string Cue { get; }

	void Activate(Actor actor);
	void Deactivate(Actor actor);
	bool CanBeRemoved(Actor actor);
}
