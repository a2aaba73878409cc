using UnityEngine;

public class UITimeStampUpdater : MonoBehaviour
{
}
