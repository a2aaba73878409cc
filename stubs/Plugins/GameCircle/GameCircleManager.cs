// Stand-in for Amazon GameCircle's scene object that receives the service's callbacks; the service never calls back here.
using UnityEngine;

public class GameCircleManager : MonoBehaviour
{
}
