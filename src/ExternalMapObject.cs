using UnityEngine;

/// <summary>
/// Provide information for display on the map about other entities in the game.
/// </summary>
public abstract class ExternalMapObject : MonoBehaviour {
	/// <summary>
	/// Describes how an ExternalMapObject should be displayed on the map.
	/// </summary>
	public enum MapObjectType {
		Generic = 0,	// goes by graph connectivity, default
		Player,		// always displays on the corresponding map segment
		Objective,
		NPC
	}

	[SerializeField]
	private GameObject mapVisualPrefab;
	private GameObject mapVisualInstance;
	private MapIcon icon;
	protected MapObjectType type = MapObjectType.Generic;
	private bool ranStart;
	private ProgressionRestrictions _progressionRestrictions;
    
	protected MapIcon Icon { get { return this.icon; } }
	public MapObjectType Type { get { return this.type; } }
	protected bool RanStart { get { return this.ranStart; } }

	private void Awake() {
		// Fetched before HandleAwake so CanDisplay can rely on it.
		this._progressionRestrictions = this.GetComponent<ProgressionRestrictions>();
		this.HandleAwake();
	}

	private void Start() {
		this.HandleStart();

		// Nothing registers and no visual is made unless the current master scene has a map.
		// ranStart is set either way.
		if (MapMode.SceneMapInformation.IsThereMapForCurrentMasterScene()) {
			MapMode.SceneMapInformation.Instance.SceneMapState.RegisterExternalMapObject(this);
			this.InstantiateMapVisual();
		}

		this.ranStart = true;
	}

	/// <summary>
	/// Add in optional logic into the Start() method for derived types.
	/// </summary>
	protected virtual void HandleStart() {
	}

	private void OnDestroy() {
		// ranStart ensures only objects that passed Start try to unregister.
		if (this.ranStart && MapMode.SceneMapInformation.IsThereMapForCurrentMasterScene()) {
			MapMode.SceneMapInformation.Instance.SceneMapState.UnregisterExternalMapObject(this);
		}
		if (this.mapVisualInstance != null) {
			// The visual may be parented under a map node instead of this object, so it must be
			// destroyed explicitly.
			Destroy(this.mapVisualInstance);
		}
		this.mapVisualInstance = null;
		this.mapVisualPrefab = null;
	}

	public GameObject GetMapVisualInstance() {
		return this.mapVisualInstance;
	}

	private void InstantiateMapVisual() {
		if (this.mapVisualInstance == null) {
			// mapVisualPrefab must be set. The instance starts inactive and parked under this
			// object.
			this.mapVisualInstance = Object.Instantiate(this.mapVisualPrefab) as GameObject;
			this.icon = this.mapVisualInstance.GetComponent<MapIcon>();
			this.mapVisualInstance.SetActive(false);
			this.mapVisualInstance.transform.parent = this.transform;
		}
	}

	/// <summary>
	/// Position the map visual representation of this object above the node matching its graph location.
	/// </summary>
	protected void UpdateVisualRepresentation(Transform mapNode, float yPosition, bool discovered) {
		if (this.mapVisualInstance != null) {
			// x and z follow the object and y comes from the caller, with a fixed 45 degree yaw.
			this.mapVisualInstance.transform.position = new Vector3(this.transform.position.x, yPosition, this.transform.position.z);
			this.mapVisualInstance.transform.rotation = Quaternion.Euler(0.0f, 45.0f, 0.0f);
			if (mapNode != null) {
				this.mapVisualInstance.transform.parent = mapNode;
				// The visual's active flag is what IsDiscovered reports, so an object hidden by
				// CanDisplay reads as undiscovered.
				this.mapVisualInstance.SetActive(discovered && this.CanDisplay());
			} else {
				this.mapVisualInstance.SetActive(false);
				this.mapVisualInstance.transform.parent = this.transform;
			}
			this.UpdateMaterial();
		}
	}

	protected virtual void UpdateMaterial() { }

	public void HideVisualRepresentation() {
		// A null node always deactivates the visual; the discovered argument is unused on that
		// path.
		this.UpdateVisualRepresentation(null, 0.0f, true);
	}

	/// <summary>
	/// Tell whether this ExternalMapObject has been revealed to the player (and should be displayed).
	/// </summary>
	public bool IsDiscovered() {
		return this.mapVisualInstance != null ? this.mapVisualInstance.activeSelf : false;
	}

	public abstract int GetFloorIndex();

	protected virtual bool CanDisplay() {
		return this._progressionRestrictions == null || this._progressionRestrictions.IsSatisfied();
	}

	protected abstract void HandleAwake();

	public abstract void UpdateVisualRepresentation(MapMode.WorldMapFloor[] allFloors);
}
