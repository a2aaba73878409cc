// Stand-in for Pool Manager's spawn pool: holds the pool settings the code sets.
using UnityEngine;

public class SpawnPool : MonoBehaviour
{
	public int globalLimit;
}
