/*
 * Tracks a per-object list of known influencers, but each frame hands the map the global
 * Influencer.AllInfluencers list rather than that known list. It disables itself in Start when no
 * map instance exists, so Update does not run against a null map.
 */
using UnityEngine;
using System.Collections.Generic;

public class Influencee : MonoBehaviour {

	private List<Influencer> knownInfluencers;

	private InfluenceMap influenceMap;

	void Awake() {
		knownInfluencers = new List<Influencer>();
	}

	void Start() {
		influenceMap = InfluenceMap.GetInstance ();

		if (influenceMap == null) {
			enabled = false;
		}
	}

	void Update() {
		influenceMap.SetKnownInfluencers (GetAllInfluencers ());
	}

	/// <summary>
	/// Replaces the known list with a snapshot of every registered influencer; influencers
	/// registered later are not added.
	/// </summary>
	public void AddAllInfluencersToKnownList() {
		knownInfluencers.Clear ();

		if (Influencer.AllInfluencers != null) {
			knownInfluencers.AddRange (Influencer.AllInfluencers);
		}
	}

	public List<Influencer> GetKnownInfluencers() {
		return knownInfluencers;
	}

	public List<Influencer> GetAllInfluencers() {
		return Influencer.AllInfluencers;
	}

	/// <summary>
	/// Ignores null, disabled and already-known influencers.
	/// </summary>
	public void AddInfluencer(Influencer influencer) {
		if (influencer != null && influencer.enabled && !knownInfluencers.Contains(influencer)) {
			knownInfluencers.Add(influencer);
		}
	}

	public void RemoveInfluencer(Influencer influencer) {
		knownInfluencers.Remove(influencer);
	}

	public int GetNumberOfKnownInfluencers() {
		return knownInfluencers.Count;
	}

	public void ClearKnownInfluencers() {
		knownInfluencers.Clear ();
	}
}
