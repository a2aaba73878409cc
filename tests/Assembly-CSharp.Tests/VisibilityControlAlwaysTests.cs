/*
 * Registers two vector lines with VisibilityControlAlways, destroys the first and checks that the
 * second's slot index moves down by one.
 */
using UnityEngine;
using Vectrosity;
using Xunit;

public class VisibilityControlAlwaysTests
{
	public VisibilityControlAlwaysTests()
	{
		EngineLoop.Reset();
	}

	static VisibilityControlAlways Track(string name)
	{
		VectorLine line = new VectorLine(name, new Vector3[2], Color.green, null, 2f);
		VisibilityControlAlways control = new GameObject(name).AddComponent<VisibilityControlAlways>();
		control.Setup(line);
		return control;
	}

	[Fact]
	public void DestroyingATrackedObjectReleasesItsSlotToTheOthers()
	{
		VisibilityControlAlways first = Track("Cable");
		VisibilityControlAlways second = Track("Beam");
		int secondSlot = second.objectNumber.i;

		Object.Destroy(first.gameObject);
		// Object.Destroy takes effect at frame end, so a frame must run before the slot change
		// shows.
		EngineLoop.RunFrame(1f / 60f);

		Assert.Equal(first.objectNumber.i + 1, secondSlot);
		Assert.Equal(secondSlot - 1, second.objectNumber.i);
	}
}
