/*
 * Exposes the inspector-assigned SavingCircle so SavingCircle.GetFrom can reach it from the root
 * object.
 */
using UnityEngine;


public class SavingRoot : MonoBehaviour
{
	public SavingCircle SavingCircle
	{
		get
		{
			return savingCircle;
		}
	}
	
	[SerializeField] private SavingCircle savingCircle;
}
