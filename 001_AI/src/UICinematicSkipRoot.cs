using UnityEngine;

public class UICinematicSkipRoot : MonoBehaviour
{
}
