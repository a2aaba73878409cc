/*
 * Each time it is enabled, spawns number trails one at a time. They are staggered by TravelTime /
 * number seconds so their legs are spread over one travel time. Each starts on the globe's active
 * region vertices. Later calls can freeze a share of the trails or hand all of them new points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorbeRen
{
	public class DataTrailSpawner : MonoBehaviour
	{
		[SerializeField] DataTrail _dataTrail;
		public int number = 20;
		[SerializeField] Transform _spawnParent;
		List<DataTrail> _trails = new List<DataTrail> ();

		void OnEnable()
		{
			StartCoroutine ("SpawnDataTrail");
		}

		public void UpdateState(float percent){
			// Example: 20 trails with percent 0.25 gives floor(20 × 0.75) = 15, so trails 0–14
			// stop after their current leg; percent 1 blocks none, and nothing here clears the
			// flag again.
			int count = Mathf.FloorToInt (_trails.Count * (1f - percent));

			for (int i = 0; i < count; i++) {
				_trails [i].BlockMovingToNextDestination = true;
			}
		}

		public void UpdateSpawnPoints( Vector3[] spawnPoints ){
			for (int i = 0; i < _trails.Count; i++) {
				_trails [i].SpawnPoints = spawnPoints;	
			}
		}

		IEnumerator SpawnDataTrail()
		{
			int count = 0;
			// With travel time 3 and 20 trails, one trail starts every 0.15 seconds.
			float delayInterval = _dataTrail.TravelTime / number;
			while (number > count) {
				DataTrail neoDataTrail = Instantiate (_dataTrail);
				neoDataTrail.transform.parent = _spawnParent != null ? _spawnParent : this.transform;
				neoDataTrail.Initialize (GlobeManager.Instance.GetActiveRegionVertices ());
				neoDataTrail.name = "DataTrail" + (count + 1);
				_trails.Add (neoDataTrail);
				count++;
				yield return new WaitForSeconds (delayInterval);
			}
		}
	}
}
