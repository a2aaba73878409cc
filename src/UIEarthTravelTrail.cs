/*
 * Moves a trail-rendering object across the globe along curved five-point iTween paths in local
 * space. RandomMotion loops: at each hop's end, OnRandomMotionComplete spawns the impact particle
 * under the UIEarthManager at the arrival point and starts the next hop. TargetMotion stops any
 * running tween and flies once to a given point, then reports to the manager's
 * CountUpCompleteTrails. The true or false oncompleteparams chooses between the two.
 */
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]
public class UIEarthTravelTrail : MonoBehaviour {

	[SerializeField]
	private ParticleSystem impactParticle;

	public void RandomMotion(float delay){
		Vector3 target = Random.onUnitSphere * 0.72f; // Camera keeps cutting off the globe at a higher value
		
		// Inner points blend start and target 3:1, 2:2 and 1:3, scaled out by 1.2, 1.3 and 1.2 so
		// the path bulges; start (1,0,0) to target (0,0,1) gives a middle point (0.65,0,0.65).
		Vector3[] path = new Vector3[5];
		path[0] = transform.localPosition;
		path[1] = ((transform.localPosition*3f) + (target*1f)) / 4f * 1.2f;
		path[2] = ((transform.localPosition*2f) + (target*2f)) / 4f * 1.3f;
		path[3] = ((transform.localPosition*1f) + (target*3f)) / 4f * 1.2f;
		path[4] = target;
		
		iTween.MoveTo(gameObject, iTween.Hash(
			"path", path,
			"movetopath", false,
			"islocal", true,
			"time", 3f,
			"delay", delay,
			"oncomplete", "OnRandomMotionComplete",
			"oncompleteparams", true,
			"easetype", iTween.EaseType.easeInOutCubic)
		);
	}
	
	void OnRandomMotionComplete(bool isReplay){
		UIEarthManager manager = FindObjectOfType<UIEarthManager>();
		if(isReplay){
			Transform part = Instantiate(impactParticle.transform) as Transform;
			part.parent = manager.transform;
			part.position = transform.position;
			part.LookAt(manager.transform);
			// Zero delay chains the next hop straight away; the loop only ends when iTween.Stop is
			// called, as in TargetMotion.
			RandomMotion(0f);
		}else{
			FindObjectOfType<UIEarthManager>().CountUpCompleteTrails();
		}
	}
	
	/// <summary>
	/// Write-only; sets how long the trail lingers on the TrailRenderer.
	/// </summary>
	public float SetTrailRendererTime{
		set{
			GetComponent<TrailRenderer>().time = value;
		}
	}
	
	public void TargetMotion(Vector3 _target){
		// Stopping first keeps a running random hop from completing and looping again.
		iTween.Stop(this.gameObject);
		Vector3 target = _target;
		
		Vector3[] path = new Vector3[5];
		path[0] = transform.localPosition;
		path[1] = ((transform.localPosition*3f) + (target*1f)) / 4f * 1.2f;
		path[2] = ((transform.localPosition*2f) + (target*2f)) / 4f * 1.3f;
		path[3] = ((transform.localPosition*1f) + (target*3f)) / 4f * 1.2f;
		path[4] = target;
		
		// A random 0 to 1 second delay staggers trails, and false makes completion count the trail
		// instead of looping.
		iTween.MoveTo(gameObject, iTween.Hash(
			"path", path,
			"movetopath", false,
			"islocal", true,
			"time", 3f,
			"delay", Random.Range(0f, 1f),
			"oncomplete", "OnRandomMotionComplete",
			"oncompleteparams", false,
			"easetype", iTween.EaseType.easeOutCubic )
		);
	}
}
