/*
 * Bends the curved-world shader's global X and Y sizes with iTween. Start tweens to a random bend
 * over 8 seconds. When that curve ends, an orb spawns at z 80 and the bend eases back to straight
 * over 2 seconds. Straight and downhill tweens have no completion callback, so the cycle ends
 * there unless CurveTube is called again.
 */
using System.Collections;
using UnityEngine;

namespace TorbeRen
{
	public class CurvedWorldController : Singleton<CurvedWorldController> {
		[SerializeField] OrbSpawner orbSpawner;
		VacuumShaders.CurvedWorld.CurvedWorld_GlobalController controller;
		Vector2 fromVector2 = Vector2.zero;

		void Start () {
			controller = GetComponent<VacuumShaders.CurvedWorld.CurvedWorld_GlobalController> ();
			CurveTube (8f);
		}

		/// <summary>
		/// Each tween starts from the controller's current values, so a new one continues from
		/// wherever the last stopped; iTween.Stop first cancels any tween still running on this
		/// object, so two never write the bend at once.
		/// </summary>
		void TubeMotion(float time,Vector2 toVector2,bool isCompleteFunction){
			fromVector2 = new Vector2 (controller._V_CW_X_Bend_Size_GLOBAL, controller._V_CW_Y_Bend_Size_GLOBAL);
			Hashtable hash = new Hashtable ();
			hash.Add ("from", fromVector2);
			hash.Add ("to", toVector2);
			hash.Add ("time", time);
			hash.Add ("onupdate", "OnUpdate");
			if(isCompleteFunction == true)hash.Add ("oncomplete", "OnCompleteCurveTube");
			hash.Add ("easetype", iTween.EaseType.easeInOutSine);
			iTween.Stop (gameObject);
			iTween.ValueTo (gameObject, hash);
		}

		public void CurveTube(float time){
			// X bend is drawn from -3..3 and Y from -8..8.
			float theta = Random.Range (-3f, 3f);
			float gamma = Random.Range (-8f, 8f);
			Vector2 toVector2 = new Vector2 (theta,gamma);

			TubeMotion (time, toVector2, true);
		}

		public void StraightTube(float time){
			Vector2 toVector2 = Vector2.zero;

			TubeMotion (time, toVector2, false);
		}

		public void DownhillTube(float time){
			Vector2 toVector2 = new Vector2 (-20f, 5f);

			TubeMotion (time, toVector2, false);
		}

		void OnUpdate( Vector2 value){
			controller._V_CW_X_Bend_Size_GLOBAL = value.x;
			controller._V_CW_Y_Bend_Size_GLOBAL = value.y;
		}
			
		void OnCompleteCurveTube(){
			orbSpawner.Spawn (new Vector3 (0f, 0f, 80f));
			StraightTube (2f);
		}
	}
}
