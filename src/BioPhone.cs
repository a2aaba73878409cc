/*
 * Makes the phone its own IBioCam and BioObject. It registers with BioCamManager in Awake and
 * reports its destruction in OnDestroy. IsInVisibleSet accepts every object, and the switch
 * callbacks do nothing.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class BioPhone : BioObject, IBioCam {

	[SerializeField]
	private Renderer _phoneRenderer;

	[SerializeField]
	private Texture2D _colorCorrectionRamp;

	private IBioCamInput playerInput;

	public Texture2D ColorCorrectionRamp { get { return this._colorCorrectionRamp; } set { this._colorCorrectionRamp = value; } }

	public Camera AssignedCamera { get; private set; }

	public Transform ViewportPositionTransform {
		get;
		set;
	}

	/// <summary>
	/// If no viewport transform is assigned, the phone's own position is used.
	/// </summary>
	public Vector3 Position { get { return this.ViewportPositionTransform != null ? this.ViewportPositionTransform.position : this.transform.position; } }
	public bool Obstructed { get; set; }

	public string AudioBusSnapshot { get { return "Default"; } }
	public bool ZoomCapable { get { return false; } }

	public IBioCamInput PlayerInput {
		get {
			return playerInput;
		}
		set {
			// Assigning the same input does nothing. Otherwise the old input is disabled before
			// the new one is enabled.
			if (this.playerInput != value) {
				if (this.playerInput != null) {
					this.playerInput.Enabled = false;
				}
				if (value != null) {
					value.Enabled = true;
				}
				this.playerInput = value;
			}
		}
	}

	protected override void Awake() {
		base.Awake();
		this.AssignedCamera = this.GetComponent<Camera>();
		
		// base.Awake has already created a manager if none existed, so this check normally passes.
		if (BioCamManager.Instance != null) {
			BioCamManager.Instance.RegisterBioPhone(this);
		}
	}

	/// <summary>
	/// Start does not call base.Start, so Init never runs for the phone: no collider stripping,
	/// hack widget or distance update. Only the bounds are cached again.
	/// </summary>
	protected override void Start() {
		this.CacheBounds();
	}

	private void OnDestroy() {
		if (BioCamManager.Instance != null) {
			BioCamManager.Instance.BioPhoneDestroyed(this);
		}
	}

	public void OnSwitchedTo(bool manually) {}

	public void OnSwitchedFrom(bool toDifferent) {}

	public bool IsInVisibleSet(BioObject obj) {
		return true;
	}
}
