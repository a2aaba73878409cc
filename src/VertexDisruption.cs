/*
 * Publishes this object's world position every frame as the global shader vector _DisruptionPos,
 * with w set to 1.
 */
using UnityEngine;

public class VertexDisruption : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
        Shader.SetGlobalVector("_DisruptionPos", new Vector4(base.transform.position.x, base.transform.position.y, base.transform.position.z, 1f));
    }
}
