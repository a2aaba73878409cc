/*
 * Empty component that requires a UINetwork on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(UINetwork))]
public class UINetworkAbilityManager : MonoBehaviour
{
}
