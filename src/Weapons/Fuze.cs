using UnityEngine;

namespace Weapons {
/// <summary>
/// Sets off the Explosive on its object a set time after the object is placed.
/// </summary>
public class Fuze : MonoBehaviour {
    [SerializeField] private float delay = 3.0f;

    void OnEnable() {
        Invoke("Detonate", delay);
    }

    void OnDisable() {
        CancelInvoke("Detonate");
    }

    private void Detonate() {
        Explosive explosive = GetComponent<Explosive>();
        if (explosive != null) {
            explosive.Explode();
        }
    }
}
}
