using UnityEngine;

/// <summary>
/// Useful for calling a specific behavior at intervals
/// ex:  Calling an expensive update every specific amount of seconds
/// </summary>
public class UpdateThrottler
{
	// === Private Variables
	readonly private float _updateInterval;
	readonly private float _staggerTime;
	private float _updateTimer;
	
	// === Contructors
	public UpdateThrottler(float updateInterval, float staggerTime, ref float offsetIterator)
	{
		_updateInterval = updateInterval;
		_staggerTime = staggerTime;
		
		// Each throttler starts at the shared offset and moves it on by staggerTime. E.g. interval
		// 1, stagger 0.3 gives start times 0, 0.3, 0.6, 0.9, then 1.2 wraps to 0.2.
		Stagger(ref offsetIterator);
	}
	
	public void Stagger(ref float offsetIterator)
	{
		_updateTimer = offsetIterator; 
		float newIterator = offsetIterator + _staggerTime; // updating the iterator value
		
		// A value exactly equal to the interval is not wrapped.
		if (newIterator > _updateInterval) {
			newIterator %= _updateInterval; // MOD IT BACK IN RANGE
		}
		
		offsetIterator = newIterator;
	}
	
	// === Public Methods

	/// <summary>
	/// Returns true once the accumulated time reaches the update interval
	/// </summary>
	/// <param name="deltaTime">Preferably time.deltaTime but can be any amount used to increment an internal value</param>
	public bool CanUpdate(float deltaTime, ref float offsetIterator)
	{
		_updateTimer += deltaTime;	
		if (_updateTimer >= _updateInterval) { // staggering the updates
			// A single delta covering a whole interval re-staggers instead, which also advances
			// the shared offset. At most one true is returned per call.
			if (deltaTime < _updateInterval) {
				// If we have a minor overflow we simply mod it
				_updateTimer %= _updateInterval;
			} else {
				Stagger(ref offsetIterator);
			}
			
			return true;
		} else {
			return false;
		}
	}
}
