/*
 * Attaches as a component but adds no fields or behaviour.
 */
using UnityEngine;


public class EmptyScript : MonoBehaviour
{
}
