/*
 * Selects cameras from a shared registered list that can see a given object, for auto-switching
 * and framing. GetCamsWithLineOfSight filters cameras by squared distance and a visibility score,
 * and stores each passing camera's score on the camera itself. FrameObject reads those stored
 * scores to pick the best accessible camera. GetFindNPCCamera applies hiding-spot rules before
 * falling back on FrameObject. GetClosestCameraToObject ranks by distance alone.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BioCamSystem{
	public class BioCamSelector{
		
		private List<BioCam> regBioCams;
		/// <summary>
		/// Reused by the non-ref overload, so the list it returns is cleared and refilled by the
		/// next call.
		/// </summary>
		private List<BioCam> cachedPassedCams;
		
		public BioCamSelector(List<BioCam> regBioCams){
			this.regBioCams = regBioCams;
		}
		
		public List<BioCam> GetCamsWithLineOfSight(GameObject obj, IBioCam skipMe, bool skipLineOfSight) {
			GetCamsWithLineOfSight(obj, skipMe, skipLineOfSight, ref cachedPassedCams);
			return cachedPassedCams;
		}
		/// <summary>
		/// The caller's list is reused, or created when null. A null obj leaves it empty.
		/// </summary>
		public void GetCamsWithLineOfSight(GameObject obj, IBioCam skipMe, bool skipLineOfSight, ref List<BioCam> passedCams) {
			if(passedCams == null) {
				passedCams = new List<BioCam>();
			}else {
				passedCams.Clear();
			}
			if(obj != null) {
				Actor comp=obj.GetComponent<Actor>();
				Vector3 camViewPosition=obj.transform.position;
				float visibilityDistance=WorldProperties.Instance.HopeTetherDistance+1.5f;
				// Squared distances avoid a square root. For example, a tether distance of 10
				// gives 11.5, compared as 132.25.
				float distanceSquared=(visibilityDistance*visibilityDistance);
				Transform headTransform=(comp!=null)?((Transform) comp.GetAnimator().GetBoneTransform(HumanBodyBones.Chest)):(null);
				List<BioCam> tempCam=regBioCams;
				for(int i=0; i<tempCam.Count; i++) {
					BioCam tempComponent=(BioCam) tempCam[i];
					if(tempComponent!=null && (object)tempComponent!=skipMe && !tempComponent.ExcludeFromAutoswitch) {
						float thisDist=Vector3.SqrMagnitude(tempComponent.CachedTransform.position-camViewPosition);
						// Cameras skipped here keep whatever CurrentObjectVisibility they held
						// before.
						if(thisDist<distanceSquared) {
							BioCam.ObjectVisibility vis=new BioCam.ObjectVisibility();
							vis.Reset();
							if((comp==null)) {
								vis=tempComponent.ScoreTransformVisibility(obj.transform, RepubliqueCollision.BlockAutoswitchLayers, true);
							}else if(thisDist<144f) {
								vis=tempComponent.ScoreActorVisibility(comp, RepubliqueCollision.BlockAutoswitchLayers, true, skipLineOfSight);
							}else {
								vis=tempComponent.ScoreTransformVisibility(headTransform, RepubliqueCollision.BlockAutoswitchLayers, true);
							}
							// A score of exactly 10 passes. The score is stored on the camera for
							// FrameObject to read.
							if(vis.score >= BioCamSelector.LINE_OF_SIGHT_SCORE_MINIMUM) {
								passedCams.Add(tempComponent);
								tempComponent.CurrentObjectVisibility = vis;
							}
						}
					}
				}
			}
		}
		
		//| Private Static Variables |//
		
		private const int LINE_OF_SIGHT_SCORE_MINIMUM=10;
		
		//| Camera Functions to Use Getting a Camera to Focus on Something |//
		
		public BioCam GetClosestCameraToObject(GameObject obj, bool needToBeWithinFov) {
			BioCam tempComponent=null;
			// Squared distances are compared. The result is null when obj is null or no camera
			// qualifies.
			float currentDistance=Mathf.Infinity;
			if(obj!=null) {
				for(int i=0; i<regBioCams.Count; i++) {
					BioCam tCamera=regBioCams[i];
					if(!tCamera.ExcludeFromAutoswitch) {
						if(!needToBeWithinFov || tCamera.CanSeeObject(obj, 0) ) {
							float distanceToThis=(tCamera.transform.position-obj.transform.position).sqrMagnitude;
							if(distanceToThis<currentDistance) {
								currentDistance=distanceToThis;
								tempComponent=tCamera;
							}
						}
					}
				}
			}
			return tempComponent;
		}
		
		//| BioCam Resolution |//
		
		///<summary>
		///Returns the best focusable camera to a given object. This is usually used for frame-locking to an enemy, but can be used for any arbitrary object.
		///</summary>
		public BioCam FrameObject(GameObject obj, IBioCam skipCamera, bool skipLineOfSight) {
			BioCam bestCam=null;
			if(obj!=null) {
				List<BioCam> camsWithLineOfSight=GetCamsWithLineOfSight(obj, skipCamera, skipLineOfSight);
				if(camsWithLineOfSight!=null) {
					// The comparison is strict, so on a tie the earlier camera in the list wins.
					int bestScore=0;
					for(int i=0; i<camsWithLineOfSight.Count; i++) {
						BioCam thisCam=camsWithLineOfSight[i];
						if(thisCam != null && thisCam.Access(false)) {
							if(thisCam.CurrentObjectVisibility.score>bestScore) {
								bestScore=thisCam.CurrentObjectVisibility.score;
								bestCam=thisCam;
							}
						}
					}
				}
			}
			return bestCam;
		}
		
		//| Find Hope |//
		
		public BioCam GetFindNPCCamera(Actor npc) {
			// Null or partially disabled NPCs get no camera.
			if(npc!=null && !npc.WasPartiallyDisabledForVignette()) {
				if(!npc.IsInteractingWithHidingSpotForHiding()) {
					return FrameObject(npc.gameObject, null, false);
				}else if(npc.CurrentHidingSpot!=null) {
					// The hiding spot's own camera is preferred. Framing is tried only when the
					// spot has none and doesn't block raycasts, so the result can still be null.
					BioCam findHopeCam=npc.CurrentHidingSpot.FindHopeCamera;
					if(findHopeCam==null && !npc.CurrentHidingSpot.BlocksFindHopeRaycasts) {
						findHopeCam=FrameObject(npc.gameObject, null, false);
					}
					return findHopeCam;
				}else {
					return null;
				}
			}else {
				return null;
			}
		}
		
	}
}
