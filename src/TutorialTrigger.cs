/*
 * A collider trigger that shows one TutorialPopup entry when something enters it. Triggers can be
 * chained through next: only a trigger marked first starts enabled, and each one enables its
 * successor after it fires. An optional ISatisfiable restriction can veto display, and an optional
 * ring particle marks triggers that are currently active.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TutorialTrigger : MonoBehaviour
{
    private const float DISPLAYTIME = 10.0f;

    [SerializeField]
    private TutorialPopup.Tutorials tutorial;
    [SerializeField]
    private string fallback = string.Empty;
    [SerializeField]
    private bool useParticleSystem;
    [SerializeField]
    private bool destroyOnExit = true;
    [SerializeField]
    private bool first;
    [SerializeField]
    private TutorialTrigger next;
    [SerializeField]
    private bool gamepadModeOnly;
    /// <summary>
    /// This may be left empty in the inspector; Start then falls back to an ISatisfiable component
    /// on the same object.
    /// </summary>
    [SerializeField, Interface(typeof(ISatisfiable))]
    private Object restrictions;

    private ParticleSystem particleSystem;

    private void Start()
    {
        // When not in gamepad mode, the trigger removes itself, and also removes its parent if it
        // is that parent's only child.
        if (gamepadModeOnly && !InGameOptions.Instance.GamepadMode)
        {
            if (transform.parent != null && transform.parent.childCount <= 1)
            {
                Destroy(transform.parent.gameObject);
            }

            enabled = false;
            Destroy(gameObject);
            return;
        }

        if (useParticleSystem)
        {
            particleSystem = (Instantiate(Resources.Load("UI/Tutorial/UIRingParticle"), transform.position, Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
            particleSystem.transform.parent = transform;
            particleSystem.GetComponent<ParticleSystem>().startSize = 0.3f;
            particleSystem.gameObject.layer = LayerMask.NameToLayer("FXLayer");

            if (!first)
            {
                // Non-first triggers keep their ring but emit nothing until EnableTrigger runs.
                particleSystem.enableEmission = false;
            }
        }

        if (!first)
        {
            enabled = false;
        }

        if (restrictions == null)
        {
            restrictions = GetComponent<ISatisfiable>() as Object;
        }
    }

    public void EnableTrigger()
    {
        enabled = true;
        if (useParticleSystem)
        {
            particleSystem.enableEmission = true;
        }
    }

    public void DisableTrigger()
    {
        DestroyIfShould();
        enabled = false;
    }

    private void OnTriggerEnter(Collider col)
    {
        // Unity delivers trigger messages to disabled components as well, so the enabled flag is
        // checked by hand to keep later triggers in a chain silent.
        if (!enabled)
        {
            return;
        }

        ISatisfiable restrictionsAsSatisfiable = restrictions as ISatisfiable;
        if (restrictionsAsSatisfiable != null &&
            !restrictionsAsSatisfiable.IsSatisfied())
        {
            // When the restriction is not met, the trigger is destroyed without showing anything
            // and does not enable next.
            Destroy(gameObject);
            return;
        }

        TutorialPopup.Instance.HideTutorial();
        TutorialPopup.Instance.DisplayTutorial(tutorial, fallback, DISPLAYTIME);
        DisableTrigger();

        if (next != null)
        {
            next.EnableTrigger();
        }
    }

    /// <summary>
    /// The parent is destroyed only at the end of a chain, when next is null. Non-destroying
    /// triggers just clear and stop their particles.
    /// </summary>
    public void DestroyIfShould()
    {
        if (destroyOnExit)
        {
            if (next == null)
            {
                Destroy(transform.parent.gameObject);
            }
            Destroy(gameObject);
        }
        else if (useParticleSystem)
        {
            particleSystem.Clear();
            particleSystem.enableEmission = false;
        }
    }
}
