using UnityEngine;

namespace TorbeRen
{
    /// <summary>
    /// One ring of the tube: it runs towards the camera at the tube's speed and, once past the wrap
    /// point, goes back the length of the tube to come again.
    /// </summary>
    public class Circle : MonoBehaviour
    {
        private Transform wrapPoint;
        private float speed;
        private float spawnLength;

        public void Initialize(ParticlePlayground.PlaygroundParticlesC particles, Transform particleSpawnParent, Transform wrapPoint, float speed, float spawnLength)
        {
            this.wrapPoint = wrapPoint;
            this.speed = speed;
            this.spawnLength = spawnLength;
        }

        void Update()
        {
            if (wrapPoint == null)
            {
                return;
            }

            Vector3 position = transform.localPosition;
            position.z -= speed * Time.deltaTime;

            float wrapZ = transform.parent != null ? transform.parent.InverseTransformPoint(wrapPoint.position).z : wrapPoint.position.z;
            if (position.z < wrapZ)
            {
                position.z += spawnLength;
            }
            transform.localPosition = position;
        }
    }
}
