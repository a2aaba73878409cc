/*
 * Keeps a static list of enabled volumes. GetScenesToLoad gathers the art scene names of every
 * volume whose triggers currently contain the player, passing each through AddUnique.
 */
using UnityEngine;
using System.Collections.Generic;


public class ArtLoadVolume : MonoBehaviour
{
    [SerializeField]
    string[] artScenes;

    [SerializeField]
    List<CharacterDetectionTrigger> triggers;


    void OnEnable()
    {
        allVolumes.Add(this);
        // Paired with the false call in OnDisable so trigger references are added and released
        // symmetrically.
        CharacterDetectionTrigger.AddRefToTriggers(ref triggers, true);
    }

    void OnDisable()
    {
        if (allVolumes.Remove(this))
        {
            if (allVolumes.Count < 1)
            {
                // Releases list capacity once no volume remains enabled.
                allVolumes.TrimExcess();
            }
        }
        CharacterDetectionTrigger.AddRefToTriggers(ref triggers, false);
    }

    static List<ArtLoadVolume> allVolumes = new List<ArtLoadVolume>();

    public static string[] GetScenesToLoad()
    {
        Actor player = Actor.GetPlayer();

        List<string> scenes = new List<string>();

        for (int i = 0; i < allVolumes.Count; i++)
        {
            if (CharacterDetectionTrigger.ContainsActor(allVolumes[i].triggers, player))
            {
                for (int j = 0, cnt = allVolumes[i].artScenes.Length; j != cnt; ++j)
                {
                    scenes.AddUnique(allVolumes[i].artScenes[j]);
                }
            }
        }

        // Returns null rather than an empty array when the player is in no volume.
        return scenes.Count > 0 ? scenes.ToArray() : null;
    }


}
