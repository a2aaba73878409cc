/*
 * Decides whether an object's base renderers and its "net" overlay renderers are shown. It weighs
 * distance to Hope or to the camera, optional line of sight from the main camera, and whether the
 * active BioCam lists the object. Recalculation runs through a shared UpdateDistributer, and also
 * on camera switches, control state changes and renderer setters. Two states are kept: state also
 * requires the hack to be usable, while StateIgnoringHack only reflects visibility and raises an
 * event when it changes. Refresh turns state into renderer toggles, net colours and hack widget
 * flags. Linked instances are driven by their owner through the setIfLinked path.
 */
using System;
using UnityEngine;

public class VisibleState : MonoBehaviour, IDistributedUpdateable
{
	/// <summary>
	/// Refresh hides both renderer sets for OUT_OF_RANGE and treats any value other than HIDDEN and
	/// OUT_OF_RANGE as visible.
	/// </summary>
	public enum State
	{
		HIDDEN = 0,
		VISIBLE = 1,
		OUT_OF_RANGE = 3,
	}

	/// <summary>
	/// What distance is measured against. NONE means no distance limit, and distributed updates
	/// then skip recalculation unless removeLabelsInDistance is set.
	/// </summary>
	public enum Range
	{
		NONE,
		HOPE,
		ACTIVECAMERA,
	}

	// Distribute Update

	static private Ref<UpdateDistributer> updater = new Ref<UpdateDistributer>();

	// Exposed In Editor

	[SerializeField]
	private Range range;

	[SerializeField]
	private bool testLOS = false;

	[SerializeField]
	private bool alwaysRender = false;

	[SerializeField]
	private bool removeLabelsInDistance = false;

	/// <summary>
	/// Distance limit to the camera for Range.ACTIVECAMERA; it is squared before the comparison.
	/// </summary>
	[SerializeField]
	private float rangeLimit = 10;

	/// <summary>
	/// When set, Start enlarges each net renderer by 0.02 on every axis so the overlay does not
	/// z-fight with the base mesh.
	/// </summary>
	[SerializeField]
	private bool doHackyZFightingFix = true;

	/// <summary>
	/// Each listed state is marked linked in Awake and then only takes renderer toggles, and
	/// colours if linkedVisibleStateSendsColor is set, from this owner.
	/// </summary>
	[SerializeField]
	private VisibleState[] linkedVisibleState;

	[SerializeField]
	private bool linkedVisibleStateSendsColor;

	/// <summary>
	/// Serialized starting state, copied into stateIgnoringHack in Awake without raising the event.
	/// </summary>
	[SerializeField]
	private State state;

	[SerializeField]
	private bool useOverrideColors;

	[SerializeField]
	private Color overrideAccessColor;

	[SerializeField]
	private Color overrideNoAccessColor;

	[SerializeField]
	private Renderer[] renderers;

	[SerializeField]
	private Renderer[] netRenderers;

	private enum AccessColorType {
		Unset = 0,
		BioObjectDefault = 1,
		HackSpecific = 2,
		OverrideAccess = 3,
		BioObjectAccess = 4,
		BioObjectNoAccess = 5,
		OverrideNoAccess = 7,
	}

	// Exposed Accessors
	public bool IsOutOfRange { get { return _outOfRange; } }

	public event Action<State> OnStateIgnoringHackChanged;

	/// <summary>
	/// The setter raises OnStateIgnoringHackChanged only when the value actually changes.
	/// </summary>
	public State StateIgnoringHack {
		get {
			return stateIgnoringHack;
		}
		private set {
			if(stateIgnoringHack != value) {
				stateIgnoringHack = value;
				if(OnStateIgnoringHackChanged != null) {
					OnStateIgnoringHackChanged(stateIgnoringHack);
				}
			}
		}
	}

	// Private Vars
	private bool _outOfRange = false;
	private bool _hasLOS = false;
	private bool _labelOutOfRange = false;
	private BioObject bioObject = null;
	private EnvironmentDataPoint envData = null;
	private Door door = null;
	private ToggleHack toggleHack = null;
	private State stateIgnoringHack;

	private Transform cachedTransform;
	private Transform hopeTransform;
	private Transform mainCameraTransform;

	/// <summary>
	/// Cache of the last net colour applied. A request for the same colour returns early, including
	/// a first request for transparent black.
	/// </summary>
	private Color lastSetColor = new Color(0,0,0,0);
	/// <summary>
	/// Layer of the first base renderer, restored when the object becomes visible to the active
	/// BioCam; -1 until a renderer is known.
	/// </summary>
	private int myBioRendererLayer = -1;

	private bool isLinked = false;
	private AccessColorType netColorType = AccessColorType.Unset;
	private bool hasRunStart = false;

	void OnEnable()
	{
		if(renderers != null 
		&& renderers.Length > 0 
		&& renderers[0] != null) {
			myBioRendererLayer = renderers[0].gameObject.layer;
		}

		if(updater.Value != null) {
			updater.Value.Register(this, hasRunStart);
		}

		// Start subscribes to these itself, so OnEnable only resubscribes on later enables; this
		// avoids adding the handlers twice on the first enable.
		if(hasRunStart) {
			BioCamManager.OnCameraSwitch += OnCameraSwitch;
			NetworkMode.OnChangeControlState += OnChangeControlState;
		}

		if(toggleHack != null) {
			toggleHack.OnActivatedEvent += Handle_ownerToggleHackActivation;
			toggleHack.OnDeactivatedEvent += Handle_ownerToggleHackDeactivation;
		}
	}

	void OnDisable()
	{
		if(updater.Value != null) {
			updater.Value.Unregister(this);
		}

		BioCamManager.OnCameraSwitch -= OnCameraSwitch;
		NetworkMode.OnChangeControlState -= OnChangeControlState;

		if(toggleHack != null) {
			toggleHack.OnActivatedEvent -= Handle_ownerToggleHackActivation;
			toggleHack.OnDeactivatedEvent -= Handle_ownerToggleHackDeactivation;
		}

		// Disabling hides the object and its hack widget so nothing stays shown while inactive.
		if(_hasLOS || state != State.HIDDEN) {
			SetBothStateVariables(State.HIDDEN);
			_hasLOS = false;
			RefreshHackWidget();
		}
	}

	void OnDestroy()
	{
		hopeTransform = null;
	}

	public void AssignDoor(Door newDoor)
	{
		// Only the first door assigned is stored and subscribed; a later, different door only
		// triggers a Refresh.
		if(newDoor != null && newDoor != door) {
			if(door == null) {
				door = newDoor;
				door.OnLockStateChanged += Handle_ownerDoorOnLockStateChanged;
			}
			Refresh();
		}
	}

	public void AssignToggleHack(ToggleHack t)
	{
		if(t != null) {
			toggleHack = t;
			toggleHack.OnActivatedEvent += Handle_ownerToggleHackActivation;
			toggleHack.OnDeactivatedEvent += Handle_ownerToggleHackDeactivation;
		}
	}

	public void SetLinked()
	{
		isLinked = true;
	}

	void Awake()
	{
		stateIgnoringHack = state;
		bioObject = GetComponent<BioObject>();
		envData = GetComponent<EnvironmentDataPoint>();
		cachedTransform = transform;

		if(linkedVisibleState != null) {
			for(int i = 0; i < linkedVisibleState.Length; i++) {
				if(linkedVisibleState[i] != null) {
					linkedVisibleState[i].SetLinked();
				}
			}
		}

		// The first instance to wake creates the shared distributer; every instance registers with
		// it in OnEnable.
		if(updater.Value == null) {
			UpdateDistributer.Create(updater, "VisibleState");
		}
	}

	// Use this for initialization
	void Start()
	{
		AssignDoor(GetComponent<Door>());
		AssignToggleHack(GetComponent<ToggleHack>());

		// Without a main camera, range drops to NONE and line of sight is assumed, so only
		// non-distance rules decide visibility.
		if(BioCamManager.Instance != null
		&& BioCamManager.Instance.MainCamera != null) {
			mainCameraTransform = BioCamManager.Instance.MainCamera.transform;
		}
		else {
			mainCameraTransform = null;
			range = Range.NONE;
		}

		if(range == Range.HOPE) {
			Actor actor = Actor.GetPlayer();
			hopeTransform = actor != null ? actor.transform : null;

			if(hopeTransform == null) {
				range = Range.NONE;
			}
		}

		if(doHackyZFightingFix && netRenderers != null) {
			for(int i = 0; i < netRenderers.Length; i++) {
				if(netRenderers[i] != null) {
					netRenderers[i].transform.localScale += Vector3.one * 0.02f;
				}
			}
		}

		// First-time subscription happens here; hasRunStart then lets OnEnable and OnDisable pair
		// up on later toggles.
		BioCamManager.OnCameraSwitch += OnCameraSwitch;
		NetworkMode.OnChangeControlState += OnChangeControlState;

		hasRunStart = true;
	}

	/// <summary>
	/// Order matters: range is needed by the line-of-sight test, which is skipped when out of
	/// range, and both feed UpdateVisibility.
	/// </summary>
	public void CalculateVisibility()
	{
		UpdateInRange();
		TestLineOfSight();
		UpdateVisibility();
	}

	public void DistributedUpdate()
	{
		if(range != Range.NONE || removeLabelsInDistance) {
			CalculateVisibility();
		}	
	}

	private void UpdateInRange()
	{
		if(range == Range.HOPE && hopeTransform != null) {
			var tetherDistance = WorldProperties.Instance.HopeTetherDistance;
			var distanceToHope = (cachedTransform.position - hopeTransform.position).sqrMagnitude;
			// Squared distances avoid a square root. For example, a tether of 5 and an object 6
			// away give 25 <= 36, so it is out of range; exactly at the tether distance also
			// counts as out.
			_outOfRange = (tetherDistance * tetherDistance <= distanceToHope);
		}
		else if(range == Range.ACTIVECAMERA) {
			float distanceToCamera = MainCamera.SqrMagnitude(cachedTransform.position);
			_outOfRange = (rangeLimit * rangeLimit <= distanceToCamera);
		}
		else {
			_outOfRange = false;
		}

		if(removeLabelsInDistance) {
			float distanceToCamera = MainCamera.SqrMagnitude(cachedTransform.position);
			// The label range is separate from the object range and only affects the hack widget
			// label.
			_labelOutOfRange = (WorldProperties.Instance.HackWidgetLabelRange * WorldProperties.Instance.HackWidgetLabelRange <= distanceToCamera);
		}
	}

	private void OnChangeControlState(NetworkMode.UserControlState controlState)
	{
		CalculateVisibility();
	}

	void OnCameraSwitch(BioCam previous, BioCam active)
	{
		CalculateVisibility();
	}

	void TestLineOfSight()
	{
		if(_outOfRange || !testLOS || mainCameraTransform == null) {
			// When out of range, not testing or without a main camera, line of sight is assumed,
			// so range alone decides.
			_hasLOS = true;
		}
		else {
			RaycastHit testHit;
			var linecastLayers = RepubliqueCollision.NavigationCollisionLayers;
			// Linecast reports a hit when anything on the navigation collision layers lies between
			// the camera and the object, and that means no line of sight.
			bool failedLOS = Physics.Linecast(mainCameraTransform.position, cachedTransform.position, out testHit, linecastLayers);
			
			_hasLOS = !failedLOS;
		}
	}

	// Used by other components to set renderers after initialization, namely in constructing NetPipe from Pipe
	public void SetNetRenderers(Renderer[] renderersToSet)
	{
		netRenderers = renderersToSet;
		UpdateVisibility();
	}
	
	public void SetRenderers(Renderer[] renderersToSet)
	{
		renderers = renderersToSet;
		if(renderers != null 
		&& renderers.Length > 0 
		&& renderers[0] != null) {
			myBioRendererLayer = renderers[0].gameObject.layer;
		}

		UpdateVisibility();
	}

	void UpdateVisibility()
	{
		// Bio objects that are visible to the active camera (or have no active camera, or are
		// dynamic) follow range and line of sight. Always-rendered or non-interactive ones show
		// their base mesh on the VisibleAddress layer without nets. All others are hidden.
		var activeBioCam = BioCamManager.Instance.ActiveBioCam;
		if(bioObject != null) {
			if(activeBioCam == null
			|| bioObject.IsDynamic
			|| CamoArrayUtil.Contains(activeBioCam.VisibleBioObjects, bioObject)) {
				SetRendererLayer(myBioRendererLayer);
				SetVisibilityBasedOnCurrentState();
			}
			else if(alwaysRender
			|| CamoArrayUtil.Contains(activeBioCam.NonInteractiveBioObjects, bioObject)) {
				SetRendererLayer(RepubliqueCollision.VisibleAddress);
				ToggleRenderers(true);
				ToggleNetRenderers(false);

				if(bioObject != null && bioObject.BioHack != null && bioObject.BioHack.HackWidget != null) {
					bioObject.BioHack.HackWidget.IsOutOfRange = true;
				}
			}
			else {
				SetRendererLayer(myBioRendererLayer);
				_hasLOS = false;
				SetBothStateVariables(State.HIDDEN);
				Refresh();
			}
		}
		else if(envData != null)
		{
			// Environment data points refresh only when listed for the active camera or set to
			// alwaysRender; otherwise their state is left untouched.
			if(activeBioCam != null
			&& (alwaysRender
			|| CamoArrayUtil.Contains(activeBioCam.VisibleEnvironmentDataPoints, envData))) {
				Refresh();
			}
		}
		else {
			// Objects with neither a BioObject nor an EnvironmentDataPoint are always visible.
			SetBothStateVariables(State.VISIBLE);
			Refresh();
		}
	}

	void SetVisibilityBasedOnCurrentState()
	{
		if(!_outOfRange && _hasLOS) {
			StateIgnoringHack = State.VISIBLE;
			// If the hack cannot be used, nets are hidden while StateIgnoringHack stays VISIBLE,
			// so listeners still see the object as visible.
			state = bioObject.CanUseHack() ? State.VISIBLE : State.HIDDEN;
		}
		else {
			SetBothStateVariables(State.HIDDEN);
		}

		Refresh();
	}

	public void Refresh()
	{
		switch(state) {
			case State.HIDDEN: 
				ToggleNetRenderers(false);
				// When hidden, the base mesh still shows if there is line of sight, and an
				// unlinked bio object's net colour returns to the default.
				ToggleRenderers(_hasLOS);

				if(bioObject != null && !isLinked && WorldProperties.Instance != null) {
					SetNetRenderersColor(WorldProperties.Instance.colorBioObjectDefault);
				}

				break;
			case State.OUT_OF_RANGE:
				ToggleNetRenderers(false);
				ToggleRenderers(false);
				break;
			default:
				ToggleNetRenderers(true);
				ToggleRenderers(true);
				RefreshVisibleRendererColors();
				break;
		}

		RefreshHackWidget();
	}

	void RefreshVisibleRendererColors()
	{
		// Linked instances get their colours only from their owner's SetNetRenderersColor.
		if(!isLinked && WorldProperties.Instance != null) {
			if(bioObject != null
			&& bioObject.BioHack != null) {
				if(useOverrideColors) {
					SetOverrideColor(bioObject.BioHack.ShowIconAsAccessible());
				}
				else {
					SetNetRenderersColor(bioObject.BioHack.GetNetMatColor());
				}
			}
			else if(envData != null) {
				if(useOverrideColors) {
					SetOverrideColor(!envData.IsDiscovered);
				}
				else if(envData.IsDiscovered) {
					// Discovered data points use a dark grey: Lerp(white, black, 0.8) gives 0.2 on
					// each colour channel.
					SetNetRenderersColor(Color.Lerp(Color.white, Color.black, 0.8f));
				}
				else {
					SetNetRenderersColor(WorldProperties.Instance.colorThreatPoster);
				}
			}
			else if(door != null) {
				if(useOverrideColors) {
					// A door counts as accessible only when it is neither locked nor hacked shut.
					SetOverrideColor(!door.IsLocked && !door.IsHackedShut);
				}
				else if(door.IsLocked || door.IsHackedShut) {
					SetNetRenderersColor(WorldProperties.Instance.colorBioObjectNoAccess);
				}
				else {
					SetNetRenderersColor(WorldProperties.Instance.colorBioObjectAccess);
				}
			}
			else {
				if(useOverrideColors) {
					SetNetRenderersColor(overrideAccessColor);
				}
				else {
					SetNetRenderersColor(WorldProperties.Instance.colorBioObjectAccess);
				}
			}
		}
	}

	void SetOverrideColor(bool access)
	{
		if(access) {
			SetNetRenderersColor(overrideAccessColor);
		}
		else {
			SetNetRenderersColor(overrideNoAccessColor);
		}
	}

	void RefreshHackWidget()
	{
		if(bioObject != null && bioObject.BioHack != null && bioObject.BioHack.HackWidget != null) {
			// The widget is marked out of range whenever the nets are hidden, and its label flag
			// is only updated while the object is visible.
			if(state == State.HIDDEN || state == State.OUT_OF_RANGE) {
				bioObject.BioHack.HackWidget.IsOutOfRange = true;
			}
			else {
				bioObject.BioHack.HackWidget.IsOutOfRange = false;
				bioObject.BioHack.HackWidget.LabelIsOutOfRange = _labelOutOfRange;
			}
		}
	}

	void ToggleRenderers(bool enable, bool setIfLinked = false)
	{
		// A linked instance acts only when its owner calls with setIfLinked. The owner then passes
		// the call on, and since linked instances have isLinked set, it goes only one level deep.
		if(!isLinked || setIfLinked) {
			if(renderers != null) {
				for(int i = 0; i < renderers.Length; i++) {
					if(renderers[i] != null) {
						renderers[i].enabled = enable;
					}
				}
			}

			if(!isLinked && linkedVisibleState != null) {
				for(int i = 0; i < linkedVisibleState.Length; i++) {
					if(linkedVisibleState[i] != null) {
						linkedVisibleState[i].ToggleRenderers(enable, true);
					}
				}
			}
		}
	}

	void ToggleNetRenderers(bool enable, bool setIfLinked = false)
	{
		if(!isLinked || setIfLinked) {
			if(netRenderers != null) {
				for(int i = 0; i < netRenderers.Length; i++) {
					if(netRenderers[i] != null) {
						netRenderers[i].enabled = enable;
					}
				}
			}

			if(!isLinked && linkedVisibleState != null) {
				for(int i = 0; i < linkedVisibleState.Length; i++) {
					if(linkedVisibleState[i] != null) {
						linkedVisibleState[i].ToggleNetRenderers(enable, true);
					}
				}
			}
		}
	}

	void SetRendererLayer(int layer)
	{
		if(renderers != null) {
			for(int i = 0; i < renderers.Length; i++) {
				if(renderers[i] != null && renderers[i].gameObject.layer != layer) {
					renderers[i].gameObject.layer = layer;
				}
			}
		}		
	}

	void SetNetRenderersColor(Color color, bool setIfLinked = false)
	{
		// The cache check comes before the linked check, so a repeated colour is skipped on either
		// path.
		if(lastSetColor == color) {
			return;
		}

		if(!isLinked || setIfLinked) {
			for(int i = 0; i < netRenderers.Length; i++) {
				Renderer netRenderer = netRenderers[i];
				if (netRenderer != null) {
					for(int matIndex = 0; matIndex < netRenderer.materials.Length; matIndex++) {
						// Renderer.materials gives this renderer its own material instances, so
						// the colour does not spread to other objects sharing the material.
						netRenderer.materials[matIndex].SetColor("_NetColor", color);
					}
				}
			}
			lastSetColor = color;

			if(!isLinked && linkedVisibleStateSendsColor && linkedVisibleState != null) {
				for(int i = 0; i < linkedVisibleState.Length; i++) {
					if(linkedVisibleState[i] != null) {
						linkedVisibleState[i].SetNetRenderersColor(color, true);
						linkedVisibleState[i].netColorType = netColorType;
					}
				}
			}
		}
	}

	void SetBothStateVariables(State newState)
	{
		// These are not the same if the object is being viewed only because of the hack
		state = StateIgnoringHack = newState;
	}
	
	void Handle_ownerDoorOnLockStateChanged(Door theDoor, bool locked)
	{
		// Door and toggle hack changes force VISIBLE and recolour without calling Refresh, so
		// renderers are not toggled until the next recalculation.
		SetBothStateVariables(State.VISIBLE);
		RefreshVisibleRendererColors();
	}
	
	void Handle_ownerToggleHackActivation()
	{
		SetBothStateVariables(State.VISIBLE);
		RefreshVisibleRendererColors();
	}
	
	void Handle_ownerToggleHackDeactivation()
	{
		SetBothStateVariables(State.VISIBLE);
		RefreshVisibleRendererColors();
	}
}
