/*
 * On Start, passes this object's Renderer, if it has one, to
 * NetworkMode.Instance.RegisterAsVisible.
 */
using UnityEngine;

public class NetworkVisible : MonoBehaviour
{

    private void Start()
    {
        if (GetComponent<Renderer>() != null)
        {
            NetworkMode.Instance.RegisterAsVisible(GetComponent<Renderer>());
        }
    }

}
