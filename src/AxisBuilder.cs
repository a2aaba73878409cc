/*
 * Builds 2D movement axes by pairing two 1D axes in an AnalogAxis2D, wrapping that in
 * AnalogUnitCircleClamper and then in a GatedAxisDecorater given the caller's enable predicate.
 * BuildMovementAxis reads key bindings, while the BuildAnalogMovementAxis overloads poll named
 * Rewired axes through RewiredWrapper.Hope, defaulting to LookX and LookY.
 */
using System;
using UnityEngine;

public static class AxisBuilder {
	public static AbstractAxis<Vector2> BuildMovementAxis(Vector2 scale, Func<bool> enableAxis) {
		// Right keys come first and left keys second, scaled by scale.x; the vertical axis pairs
		// up and down keys the same way with scale.y.
		AbstractAxis<float> horizontalMovement = new AnalogAxis1D(RepubliqueKeyBindings.GetKeyCodes(RepubliqueKeyBindingIdentifier.MOVEMENT_RIGHT), RepubliqueKeyBindings.GetKeyCodes(RepubliqueKeyBindingIdentifier.MOVEMENT_LEFT), scale.x);
		AbstractAxis<float> verticalMovement = new AnalogAxis1D(RepubliqueKeyBindings.GetKeyCodes(RepubliqueKeyBindingIdentifier.MOVEMENT_UP), RepubliqueKeyBindings.GetKeyCodes(RepubliqueKeyBindingIdentifier.MOVEMENT_DOWN), scale.y);

		AnalogUnitCircleClamper analogMovementAxis = new AnalogUnitCircleClamper(new AnalogAxis2D(horizontalMovement, verticalMovement));
	    return new GatedAxisDecorater<Vector2>(analogMovementAxis, enableAxis);
	}

    public static AbstractAxis<Vector2> BuildAnalogMovementAxis() {
        // Passes a null gate predicate.
        return BuildAnalogMovementAxis(null);
    }

    public static AbstractAxis<Vector2> BuildAnalogMovementAxis(Func<bool> enableAxis) {
        return BuildAnalogMovementAxis(enableAxis, "LookX", "LookY");
    }

    public static AbstractAxis<Vector2> BuildAnalogMovementAxis(Func<bool> enableAxis, string hori, string vert) {
        AbstractAxis<float> horizontal = new AnalogRewiredAxis1D(new RewiredAxisStatePoller(RewiredWrapper.Hope, hori));
		AbstractAxis<float> vertical = new AnalogRewiredAxis1D(new RewiredAxisStatePoller(RewiredWrapper.Hope, vert));

        AnalogUnitCircleClamper analogUnitCircleClamper = new AnalogUnitCircleClamper(new AnalogAxis2D(horizontal, vertical));
        return new GatedAxisDecorater<Vector2>(analogUnitCircleClamper, enableAxis);
	}

}
