/*
 * Checks the square wave's on and off values with amplitude 5, period 100, half duty and a
 * quarter-period offset.
 */
using Xunit;

public class SquareWaveOscillatorTests
{
	[Fact]
	public void IsOnForTheDutyPartOfEachShiftedPeriod()
	{
		SquareWaveOscillator wave = new SquareWaveOscillator { amplitude = 5, period = 100, dutyCycle = 0.5f, phaseOffset = 0.25f };

		Assert.Equal(5, wave.Evaluate(10));
		Assert.Equal(0, wave.Evaluate(30));
		Assert.Equal(5, wave.Evaluate(110));
	}
}
