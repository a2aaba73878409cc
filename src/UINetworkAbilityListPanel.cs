/*
 * Empty component that requires a UIPanel on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UINetworkAbilityListPanel : MonoBehaviour {
}
