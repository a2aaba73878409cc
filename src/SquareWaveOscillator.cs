/*
 * Square wave for one rumble motor: it returns amplitude for the first dutyCycle fraction of each
 * period and 0 for the rest, with phaseOffset shifting the wave by a fraction of the period.
 */
using UnityEngine;

[System.Serializable]
public struct SquareWaveOscillator
{
	[Tooltip("The amplitude is the maximum value of the wave.")]
	public int amplitude;
	
	[Tooltip("Period in milliseconds.")]
	public int period;
	
	[Tooltip("Duty cycle as a ratio from 0 - 1."), Range(0, 1)]
	public float dutyCycle;
	
	[Tooltip("Phase offset of the wave, as a ratio of the period from 0 - 1."), Range(0, 1)]
	public float phaseOffset;

	public int Evaluate(long runningTime)
	{
		float period = this.period;
		// A zero period is treated as 1 ms to avoid dividing by zero.
		if (Mathf.Approximately(this.period, 0.0f))
		{
			period = 1;
		}

		// Example with period 100, dutyCycle 0.5 and phaseOffset 0.25: at 10 ms the ratio is 0.35,
		// so it returns amplitude; at 30 ms it is 0.55, so it returns 0.
		float ratio = ((runningTime + (phaseOffset * period)) % period) / period;
		if (ratio > dutyCycle)
		{
			return 0;
		}

		return amplitude;
	}
}
