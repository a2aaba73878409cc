// Stand-in for Kvant's generic mesh deformer: keeps the deform amount the code sets; no mesh is deformed (render only).
using UnityEngine;

public class KvantGenericDeformer : MonoBehaviour
{
	public Vector3 deformAmount;
}
