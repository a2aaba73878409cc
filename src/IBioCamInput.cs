/// <summary>
/// The player's control of a view's rotation.
/// </summary>
public interface IBioCamInput {
	bool Enabled { get; set; }

	bool IsRotatingSignificantly();
}
