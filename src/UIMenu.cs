/// <summary>
/// UI menu lifecycle.
/// </summary>
public interface UIMenu
{
    void OnActivate();
    void OnDeactivate();
    /// <summary>
    /// On a MonoBehaviour, Unity also calls this Update by name every frame.
    /// </summary>
    void Update();
    void OnRender();
}
