/*
 * Component holding a serialized icon object reference, with no behaviour of its own.
 */
using UnityEngine;

public class CoverTransferIcon : MonoBehaviour
{
	[SerializeField]
	private GameObject icon;
}
