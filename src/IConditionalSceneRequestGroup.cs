using System.Collections.Generic;

/// <summary>
/// A group of scene names, all of them or only those whose conditions are satisfied.
/// </summary>
public interface IConditionalSceneRequestGroup {
    List<string> GetScenes(bool onlySatisfied);
}
