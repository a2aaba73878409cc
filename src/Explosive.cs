using UnityEngine;

/// <summary>
/// A placed mine. The first actor other than its owner to step on it sets it off, and every actor
/// within the blast radius takes its effect. It goes off once.
/// </summary>
public class Explosive : MonoBehaviour
{
    [SerializeField] private CombatEffect.EffectType effectType = CombatEffect.EffectType.SleepGas;
    [SerializeField] private float effectDuration = 10.0f;
    [SerializeField] private float blastRadius = 3.0f;

    private bool exploded;

    public Actor Owner { get; set; }

    void OnTriggerEnter(Collider other)
    {
        Actor actor = Actor.GetActorFromCollider(other);
        if (actor != null && actor != Owner)
        {
            Explode();
        }
    }

    public void Explode()
    {
        if (exploded)
        {
            return;
        }
        exploded = true;

        float sqrRadius = blastRadius * blastRadius;
        for (int i = 0; i < Actor.allActors.Count; ++i)
        {
            Actor actor = Actor.allActors[i];
            if (actor != null && (actor.transform.position - transform.position).sqrMagnitude <= sqrRadius)
            {
                actor.ReceiveDamage(Owner, effectType, effectDuration, actor.DetectIncomingAttackFacing(transform.position));
            }
        }

        Destroy(gameObject);
    }
}
