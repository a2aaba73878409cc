using System.Collections.Generic;
/// <summary>
/// Admin panel wrapper for easily exchanging BaseItems of a common type
/// </summary>
[System.Serializable]
public class BaseItemsListRerouterData : BaseRerouterData {
    [UnityEngine.SerializeField]
    private List<string> _baseItemIDs;
    public List<string> BaseItemIDs { get { return _baseItemIDs; } }
    /// <summary>
    /// Constructor
    /// </summary>
    public BaseItemsListRerouterData() {
        // Starts null, so BaseItemIDs returns null until something assigns or deserializes the
        // list.
        _baseItemIDs = null;
    }
}
