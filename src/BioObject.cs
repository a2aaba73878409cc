/*
 * Caches an object's bounds as an offset from its position in Awake, so Bounds follows later
 * movement but keeps the size it had then. It also tracks whether the object is in the active
 * BioCam's visible set, using a handler that is registered in OnEnable and removed in OnDisable.
 * It keeps a distance-based ScaleFactor up to date. Start calls Init, which strips unneeded
 * colliders, initialises any attached BioHack, creates its widget and sets the first scale factor.
 * Access and CanAccess compare the hacker level of NetworkMode.Instance with this object's own
 * level.
 */
using UnityEngine;


[System.Serializable()]
public class BioObject : MonoBehaviour {

	public const float MAX_SCALE_DISTANCE = 20.0f;

	public const float MIN_SCALE_FACTOR = 0.5f;

	private Bounds cachedBoundsLocal;

	protected bool skipVisibleBioObjects;

	[SerializeField]
	
	private Renderer boundsSource;

	private BioHack bioHack;
	protected int hackerLevel;
	[SerializeField]
	private bool isDynamic;

	private Transform cachedTransform;

	private float scaleFactor;
	private VisibleState visibleState;
	protected bool inActiveBioCamVisibleSet = true;

	public Bounds Bounds { get { return new Bounds(this.cachedTransform.position + this.cachedBoundsLocal.center, this.cachedBoundsLocal.size); } }

	public Renderer BoundsSource { get { return this.boundsSource; } }

	public BioHack BioHack { get { return this.bioHack; } }

	public int HackerLevel { get { return this.hackerLevel; } set { this.hackerLevel = value; } }

	public bool IsDynamic { get { return this.isDynamic; } }
	public Transform CachedTransform { get { return this.cachedTransform; } }
	public float ScaleFactor { get { return this.scaleFactor; } }
	/// <summary>
	/// Dynamic objects count as visible whatever the active camera reports.
	/// </summary>
	public bool InVisibleSet { get { return this.inActiveBioCamVisibleSet || this.isDynamic; } }
	public VisibleState VisibleState { get { return this.visibleState; } }

	public void AddBioHack(BioHack bh) {
		this.bioHack = bh;
	}

	public void RemoveBioHack(BioHack bh) {
		this.bioHack = null;
	}

	/// <summary>
	/// The camera-switch handler and UpdateDistanceToActiveCamera dereference
	/// BioCamManager.Instance without a null check, so an instance is created here if none exists
	/// yet.
	/// </summary>
	protected virtual void Awake() {
		if (BioCamManager.Instance == null) {
			BioCamManager.CreateInstance();
		}

		this.cachedTransform = this.transform;
		this.visibleState = this.GetComponent<VisibleState>();

		this.CacheBounds();
	}

	public virtual void OnEnable() {
		BioCamManager.RegisterForCameraSwitch(this.HandleBioCamManagerOnCameraSwitch);
	}

	public virtual void OnDisable() {
		BioCamManager.UnregisterFromCameraSwitch(this.HandleBioCamManagerOnCameraSwitch);
	}

	private void HandleBioCamManagerOnCameraSwitch(BioCam previous, BioCam active) {
		if (BioCamManager.Instance.UsingCameraPhone) {
			this.inActiveBioCamVisibleSet = (true);
		} else {
			// With no active camera, the object leaves the visible set.
			this.inActiveBioCamVisibleSet = (active != null) && active.IsInVisibleSet(this);
		}
		if (this.InVisibleSet) {
			this.UpdateDistanceToActiveCamera();
		}
		this.EnsureHackWidget();
	}

	protected virtual void Start() {
		this.Init();
	}

	public virtual void Init() {
		this.FixCollider();
		if (this.bioHack != null) {
			this.bioHack.Init();
		}
		this.EnsureHackWidget();
		this.UpdateDistanceToActiveCamera();
	}

	protected void CacheBounds() {
		Bounds bounds;
		if (this.boundsSource != null) {
			bounds = this.boundsSource.bounds;
		} else {
			Collider col;
			if ((col = this.GetComponent<Collider>()) != null) {
				bounds = col.bounds;
			} else {
				bounds = new Bounds(this.transform.position, Vector3.one);
			}
		}
		// Only the center is stored, as an offset from the object's position. Without a renderer
		// or collider, this falls back to a 1x1x1 box at the object's position.
		this.cachedBoundsLocal = new Bounds(bounds.center - this.transform.position, bounds.size);
	}

	private void FixCollider() {
		BioObject.FixCollider(this.gameObject);
	}

	/// <summary>
	/// The collider is left alone if there is none, or if the object has a PointOfInterest or an
	/// IDistractionSpawner. A CameraHack keeps its collider and moves to the click-block layer.
	/// With any other hack, or no hack at all, the collider is removed.
	/// </summary>
	public static void FixCollider(GameObject gameObject) {
		Collider collider = gameObject.GetComponent<Collider>();
		if (!((collider == null) || ((gameObject.GetComponent<PointOfInterest>() != null) || (gameObject.GetComponent(typeof(IDistractionSpawner)) != null)))) {
			BioHack hack = gameObject.GetComponent<BioHack>();
			if (hack != null) {
				if (hack is CameraHack) {
					gameObject.layer = RepubliqueCollision.ClickBlockAddress;
				} else if (!(hack is CameraHack)) {
					// The collider is disabled first because Destroy only takes effect at the end
					// of the frame.
					collider.enabled = false;
					UnityEngine.Object.Destroy(collider);
				}
			} else {
				collider.enabled = false;
				UnityEngine.Object.Destroy(collider);
			}
		}
	}

	public void EnsureHackWidget() {
		if ((this.bioHack != null) && this.bioHack.HackWidget == null) {
			// When the widget is skipped for gamepad mode, HackWidget stays null, so every later
			// call, such as each camera switch or Access, checks again.
			if (!(InGameOptions.Instance.GamepadMode && this.bioHack.DontSpawnGamepad)) {
				UIHackWidget hackWidget = UINetworkBar.Instance.GenerateLabel(this.bioHack);
				this.bioHack.InitHackWidget(hackWidget);
			}
		}
	}

	public void UpdateDistanceToActiveCamera() {
		BioCam activeBioCam = BioCamManager.Instance.ActiveBioCam;
		if (activeBioCam != null) {
			float dist = (this.cachedTransform.position - activeBioCam.cachedTransform.position).sqrMagnitude;
			// dist is the squared distance. At 10 units it is 100, giving 1 - 0.25 = 0.75. At
			// about 14.1 units (200 squared), the factor reaches the 0.5 floor.
			this.scaleFactor = Mathf.Clamp(1.0f - dist * 0.0025f, MIN_SCALE_FACTOR, 1.0f);
		} else {
			this.scaleFactor = 1.0f;
		}
	}

	public bool Access(bool useInRange) {
		this.EnsureHackWidget();
		return this.CanAccess(useInRange);
	}

	public virtual bool CanAccess(bool useInRange) {
		// With useInRange false, visibility is ignored and only the hacker level is compared.
		return (this.InVisibleSet || !useInRange) ? (NetworkMode.Instance.hackerLevel >= this.hackerLevel) : false;
	}

	public bool CanUseHack() {
		return (this.bioHack != null) && this.bioHack.CanUseHack();
	}

	public bool AtHackLevel() {
		return (this.bioHack != null) && this.bioHack.AtHackLevel();
	}
}
