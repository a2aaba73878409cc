/// <summary>
/// A ToggleHack subclass that adds no members, keeping only inherited behaviour.
/// </summary>
public class CooperTourToggleDoorHack : ToggleHack {
}
