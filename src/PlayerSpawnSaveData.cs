/*
 * Each Prep method first resets every field through Clear and then sets one combination of Use
 * flags and their values, so a reader must check a Use flag before trusting the value beside it. A
 * scene transition stores a spawn link and perhaps a next scene, a checkpoint save stores a spawn
 * link with an orientation, and a code-triggered checkpoint stores the player's position and
 * rotation. The fields are marked for serialization, and the public getters are read-only.
 */
using UnityEngine;
using Serialization;

/// <summary>
/// Where the player spawns after a load: at a spawn link, or at a stored position, with an
/// optional orientation and scene to load next. Saved inside PlayerSaveData.
/// </summary>
[DoNotSerializePublic]
public class PlayerSpawnSaveData
{
    [SerializeThis]
    private bool _usePlayerSpawnLinkID;
    [SerializeThis]
    private string _playerSpawnLinkID;
    [SerializeThis]
    private bool _usePosition;
    [SerializeThis]
    private Vector3 _position;
    [SerializeThis]
    private bool _useOrientation;
    [SerializeThis]
    private Quaternion _orientation;
    [SerializeThis]
    private bool _useNextSceneToLoad;
    [SerializeThis]
    private string _nextSceneToLoad;

    public bool UsePlayerSpawnLinkID { get { return _usePlayerSpawnLinkID; } }
    public string PlayerSpawnLinkID { get { return _playerSpawnLinkID; } }
    public bool UsePosition { get { return _usePosition; } }
    public Vector3 Position { get { return _position; } }
    public bool UseOrientation { get { return _useOrientation; } }
    public Quaternion Orientation { get { return _orientation; } }
    public bool UseNextSceneToLoad { get { return _useNextSceneToLoad; } }
    public string NextSceneToLoad { get { return _nextSceneToLoad; } }

    public void PrepForSceneTransition(string playerSpawnLinkID, string nextSceneToLoad)
    {
        // Clearing first keeps earlier flags from surviving, e.g. a position set by a
        // code-triggered checkpoint will not linger into a scene transition.
        Clear();
        _usePlayerSpawnLinkID = true;
        _playerSpawnLinkID = playerSpawnLinkID;
        // A null or empty scene name leaves the flag false, so both mean no scene to load next.
        _useNextSceneToLoad = !string.IsNullOrEmpty(nextSceneToLoad);
        _nextSceneToLoad = nextSceneToLoad;
    }

    public void PrepForCheckpointSave(string playerSpawnLinkID, Quaternion orientation)
    {
        Clear();
        _usePlayerSpawnLinkID = true;
        _playerSpawnLinkID = playerSpawnLinkID;
        _useOrientation = true;
        _orientation = orientation;
    }

    public void PrepForCodeTriggeredCheckpointSave(Transform playerTransform)
    {
        Clear();
        _usePosition = true;
        _position = playerTransform.position;
        _useOrientation = true;
        _orientation = playerTransform.rotation;
    }

    private void Clear()
    {
        _usePlayerSpawnLinkID = false;
        _playerSpawnLinkID = null;
        _usePosition = false;
        _position = Vector3.zero;
        _useOrientation = false;
        // Identity rather than the all-zero default Quaternion keeps an unused orientation a valid
        // rotation.
        _orientation = Quaternion.identity;
        _useNextSceneToLoad = false;
        _nextSceneToLoad = null;
    }
}
