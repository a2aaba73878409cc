/*
 * A clickable city marker on the globe: each frame it faces the main camera, fades by depth, and
 * takes a colour chosen by whether its server group matches the manager's. Selection comes from a
 * touch that goes down and up over it, or from the gamepad script calling AttemptToSelect. A
 * selection that passes the checks tells the manager, plays a sound, fills the detail window and
 * may queue a dialog. A static currentTargetMark, mirrored into the UIEarthTargetMarkLabel
 * singleton, and a static selection count are shared by all markers. Awake reads the correct point
 * from the scene's UIEarthManager.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(SpriteRenderer))]
public class UIEarthTargetMark : MonoBehaviour {

	/// <summary>
	/// Shared by all markers; the setter pushes each change into the label singleton when one
	/// exists.
	/// </summary>
	private static UIEarthTargetMark _currentTargetMark;
	public static UIEarthTargetMark currentTargetMark{
		get { return _currentTargetMark; }
		set {
			_currentTargetMark = value;
			if(UIEarthTargetMarkLabel.Instance != null) UIEarthTargetMarkLabel.Instance.CurrentTarget = _currentTargetMark;
		}
	}
	
	[SerializeField]
	private UIEarthManager.ServerGroups serverGroup;
	public UIEarthManager.ServerGroups ServerGroup {
		get { return serverGroup; }
	}
	
	[SerializeField]
	private string cityName;
	public string CityName {
		get { return cityName; }
	}
	
	[SerializeField]
	private string countryName;
	public string CountryName {
		get { return countryName; }
	}
	
	[SerializeField]
	private string coordinates;
	[SerializeField]
	private string subject;
	[SerializeField]
	private string textureFileName;
	
	[SerializeField]
	private string galnorelDescriptionDialogCue;
	[SerializeField]
	private string dialogCueSheet;
	
	[SerializeField]
	private bool clickable = true;
	public bool Clickable {
		get { return clickable; }
		set { clickable = value; }
	}
	
	/// <summary>
	/// Set once in Awake by comparing the manager's CorrectPoint text with cityName, so the match
	/// is exact and case-sensitive.
	/// </summary>
	private bool isCorrect;
	public bool IsCorrect {
		get { return isCorrect; }
	}
	
	/// <summary>
	/// Counts selections across all markers; each marker's Start resets it to 0 and each successful
	/// AttemptToSelect adds 1.
	/// </summary>
	private static int pointsAccessed = 0;
	
	private bool hasBeenClicked;
	private UIEarthManager manager;
	private SpriteRenderer spriteRenderer;
	
	/// <summary>
	/// Set by mouse enter and exit and by the gamepad script; drives the hover colour in Update.
	/// </summary>
	private bool mouseCurrentlyHovering = false;
	public bool IsMouseCurrentlyHovering {
		get { return mouseCurrentlyHovering; }
		set { mouseCurrentlyHovering = value; }
	}
	
	/// <summary>
	/// Base colour used by Update; replaced by a viewed colour after the first selection.
	/// </summary>
	private Color colorBasedOnServerGroup;
	
	private Collider myCollider;
	private float disappearRate = 10f;

	/// <summary>
	/// Finger ids that went down over this marker and haven't moved off it; only these can complete
	/// a click.
	/// </summary>
	private List<int> touchesOver = new List<int>();

	void Awake(){
		manager = FindObjectOfType<UIEarthManager>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		
		isCorrect = manager.CorrectPoint.ToString() == cityName;
		
		hasBeenClicked = false;
	}
	
	void Start () {
		colorBasedOnServerGroup = manager.ServerGroup == serverGroup ? manager.ActiveMarkColor : manager.InactiveMarkColor;
		spriteRenderer.color = colorBasedOnServerGroup;
		
		pointsAccessed = 0;
	}
	
	void Update () {
		// Billboards the sprite toward the main camera.
		transform.LookAt(Camera.main.transform);
		float zDist = transform.parent.transform.position.z - transform.position.z;
		// Opacity is 1 at the parent's depth, 0.5 when 0.05 farther along +z, and 0 at 0.1.
		float opacity = zDist * disappearRate + 1f;
		// The hover colour shows only when the marker is clickable and the manager allows
		// interaction.
		Color finalColor = mouseCurrentlyHovering && clickable && manager.AllowInteraction ? manager.MarkHoverColor : colorBasedOnServerGroup;
		spriteRenderer.color = new Color(finalColor.r, finalColor.g, finalColor.b, opacity);
	}
	
	void OnDestroy(){
		// Clears the shared pointer so the label isn't left holding a destroyed marker.
		if(currentTargetMark == this) currentTargetMark = null;
	}

	/// <summary>
	/// Tests only this marker's collider, so objects in front don't block the hit.
	/// </summary>
	bool ScreenPointIsOverMe(Vector3 screenPoint){
		Ray ray = Camera.main.ScreenPointToRay(screenPoint);;
		
		// The collider is looked up on first use.
		if(myCollider == null) myCollider = GetComponent<Collider>();
		RaycastHit hit;
		return myCollider.Raycast(ray, out hit, Mathf.Infinity);
	}

	void OnEnable(){
		FingerGestures.OnFingerDown += FingerGestures_OnFingerDown;
		FingerGestures.OnFingerUp += FingerGestures_OnFingerUp;
		FingerGestures.OnFingerMove += FingerGestures_OnFingerMove;
	}
	void OnDisable(){
		FingerGestures.OnFingerDown -= FingerGestures_OnFingerDown;
		FingerGestures.OnFingerUp -= FingerGestures_OnFingerUp;
		FingerGestures.OnFingerMove -= FingerGestures_OnFingerMove;
	}
	
	void FingerGestures_OnFingerDown(int fingerId, Vector2 fingerPos){
		if(ScreenPointIsOverMe(new Vector3(fingerPos.x, fingerPos.y))){
			touchesOver.Add(fingerId);
		}
	}
	
	/// <summary>
	/// A click needs the same finger to go down and up over the marker without moving off it in
	/// between.
	/// </summary>
	void FingerGestures_OnFingerUp(int fingerId, Vector2 fingerPos, float timeHeldDown){
		if(touchesOver.Contains(fingerId) && ScreenPointIsOverMe(new Vector3(fingerPos.x, fingerPos.y))){
			touchesOver.Remove(fingerId);
			OnTargetClick();
		}
	}
	
	void FingerGestures_OnFingerMove(int fingerId, Vector2 fingerPos){
		if(touchesOver.Contains(fingerId) && !ScreenPointIsOverMe(new Vector3(fingerPos.x, fingerPos.y))){
			touchesOver.Remove(fingerId);
		}
	}
	

	void OnTargetClick(){
		AttemptToSelect();
	}
	
	void OnMouseEnter(){
		mouseCurrentlyHovering = true;
	}
	void OnMouseExit(){
		mouseCurrentlyHovering = false;
	}
	
	/// <summary>
	/// Feedback always plays for the correct city; otherwise it plays on counts 0, 1, 2, 5 and 8,
	/// and not on 3, 4, 6 or 7.
	/// </summary>
	private bool ShouldGalnorelGiveFeedback(){
		return isCorrect || pointsAccessed < 2 || ((pointsAccessed-2) % 3 == 0);
	}
	
	/// <summary>
	/// Only the first view recolours the marker and shrinks it to 85% over one second; later views
	/// just make it current.
	/// </summary>
	private void SetAsViewed () {
		currentTargetMark = this;
		if(!hasBeenClicked){
			hasBeenClicked = true;
			
			Color target = serverGroup == manager.ServerGroup ? manager.ViewedActiveMarkColor : manager.ViewedInactiveMarkColor;
			colorBasedOnServerGroup = target;
			spriteRenderer.color = target;
			
			iTween.ScaleTo(gameObject, transform.localScale * 0.85f, 1f);
		}
	}
	
	#region public

	/// <summary>
	/// Angle of the local x-z position in -180 to 180: local (0, y, 1) gives 90 and (-1, y, 0)
	/// gives 180.
	/// </summary>
	public float GetRotationOnGlobeInDegrees(){
		return Mathf.Atan2(transform.localPosition.z, transform.localPosition.x) * Mathf.Rad2Deg;
	}


	public void AttemptToSelect () {
		
		// Any failed check returns before anything happens, so nothing is counted; a marker
		// farther along z than the manager is rejected.
		if(!clickable) return;
		if(manager == null) return;
		if(!manager.AllowInteraction) return;
		if(manager.transform.position.z < transform.position.z) return;
		
		float angle = GetRotationOnGlobeInDegrees();
		manager.StateAreaSelected(angle, isCorrect);
		
		// The sound follows the server-group match, not whether the city is correct.
		string clickSoundThisTime = serverGroup == manager.ServerGroup ? "UI_GlobeUI_SelectLocationGood" : "UI_GlobeUI_SelectLocationBad";
		manager.PlayAudio("UI_GLOBE", clickSoundThisTime);
		
		manager.DetailWindowController.Initialize(cityName, countryName, coordinates, subject, textureFileName);
		if(ShouldGalnorelGiveFeedback()){
			manager.DetailWindowController.PlayDialogOnOpen(dialogCueSheet, galnorelDescriptionDialogCue);
		}
		
		// Incremented after the feedback check, so the first selection is judged with a count of
		// 0.
		pointsAccessed++;
		
		SetAsViewed();
	}
	#endregion
}
