/*
 * A component with no fields or behaviour, in namespace Prime31.
 */
using UnityEngine;


namespace Prime31
{
	public class EtceteraEventListener : MonoBehaviour
	{
	}
}
