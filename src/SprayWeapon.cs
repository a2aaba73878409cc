/*
 * Implements a continuous spray weapon that damages its main target and anyone caught in a short
 * sweep toward the aim point. Awake marks the weapon as not single-shot and runs the base Init. A
 * normal fire damages the explicit target with the caller's facing, sweeps for other actors and
 * points the emitter. Cinematic fire only aims the emitter and deals no damage.
 */
using UnityEngine;

public class SprayWeapon : Weapon
{
    [SerializeField] private float spraySecondaryTargetRange = 3.0f;
    [SerializeField] private float spraySecondaryTargetRadius = .2f;

    private void Awake()
    {
        singleShotWeapon = false;
        animationType = AnimationType.Spray;
        Init();
    }

    /// <summary>
    /// Called every frame after the base Update refreshes the firing flag, so the spray keeps
    /// tracking the target's face until StopFire clears explicitTarget.
    /// </summary>
    protected override void WeaponUpdate()
    {
        if (firing && explicitTarget != null)
        {
            AimParticles(explicitTarget.GetFacePosition());
        }
    }

    protected override void StartFire(Vector3 attackTarget, Facing facingFromTargetsPerspective)
    {
        if (explicitTarget != null)
        {
            explicitTarget.ReceiveDamage(owner, effectType, false,
                incapacitationDuration, facingFromTargetsPerspective);
        }

        DamageActorsHitByDisk(attackTarget);

        AimParticles(attackTarget);
    }

    protected override IRumbleRequest GetRumbleRequest()
    {
        IRumbleRequest request = null;

        if (RewiredWrapper.Instance != null)
        {
            request = RewiredWrapper.Instance.RumbleConfiguration.PepperSprayDischarge;
        }

        return request;
    }

    protected override void StartCinematicFire(bool success)
    {
        if (explicitTarget != null)
        {
            AimParticles(explicitTarget.GetFacePosition());
        }
        else
        {
            // With no target, aims one unit along the weapon's forward axis from the emitter, or
            // from the weapon itself when no emitter is set.
            AimParticles((fireParticles != null ? fireParticles.transform.position : transform.position) + transform.forward);
        }
    }

    private void AimParticles(Vector3 attackTarget)
    {
        if (fireParticles != null)
        {
            Quaternion toRotation = Quaternion.LookRotation(attackTarget - fireParticles.transform.position);

            if (model != null)
            {
                // RotateTowards turns at most 90 degrees away from the model's rotation, so a
                // target directly behind leaves the spray aimed 90 degrees to the side.
                fireParticles.transform.rotation = Quaternion.RotateTowards(model.transform.rotation, toRotation, 90);
            }
            else
            {
                fireParticles.transform.rotation = toRotation;
            }
        }
    }

    private void DamageActorsHitByDisk(Vector3 attackTarget)
    {
        //Disk cast to hit all the people
        Vector3 radiusTweak = transform.right * spraySecondaryTargetRadius;
        // The capsule's ends sit spraySecondaryTargetRadius either side along the weapon's right
        // axis, so the default 0.2 gives a 0.4-wide segment swept up to spraySecondaryTargetRange
        // units.
        Vector3 point0 = transform.position + radiusTweak;
        Vector3 point1 = transform.position - radiusTweak;
        Vector3 diff = attackTarget - transform.position;
        // Zeroing the height keeps the sweep level even when the aim point is above or below the
        // weapon.
        diff.y = 0.0f;
        RaycastHit[] hits = Physics.CapsuleCastAll(point0, point1, 0.001f, diff, spraySecondaryTargetRange,
			RepubliqueCollision.ActorLayers);

        if (hits != null && hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                Actor actor = Actor.GetActorFromHitbox(hits[i].collider);
                // The explicit target was already damaged in StartFire, so it is skipped here
                // along with the owner; each secondary victim is given Facing.FORWARD.
                if ((actor != null) && (actor != owner) && (actor != explicitTarget))
                {
                    actor.ReceiveDamage(owner, effectType, false, incapacitationDuration, Facing.FORWARD);
                }
            }
        }
    }
}
