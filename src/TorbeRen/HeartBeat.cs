/*
 * Pulses a particle mesh by scaling it between 1 and 1.5 times its starting scale, three seconds
 * each way. Each iTween completion starts the opposite tween, so the cycle never stops.
 */
using UnityEngine;

namespace TorbeRen
{
    public class HeartBeat : MonoBehaviour
    {
        [SerializeField]
        MeshFilter coreParticle;        //SCALE
        [SerializeField]
        ParticleSystem coreObj;        //Play

        Vector3 initScale1;


        // Use this for initialization
        void Start()
        {
            initScale1 = coreParticle.transform.localScale;

            HeartBeatIn();
        }


        void HeartBeatIn()
        {
            // The particle system is told to play again at the start of every in-beat.
            coreObj.Play();
            iTween.ValueTo(this.gameObject,
                iTween.Hash("from", 1.0f, "to", 1.5f, "time", 3.0f, "onupdate", "OnUpdate", "oncomplete", "HeartBeatOut", "easetype", iTween.EaseType.easeInQuad));
        }

        void HeartBeatOut()
        {
            iTween.ValueTo(this.gameObject,
                iTween.Hash("from", 1.5f, "to", 1.0f, "time", 3.0f, "onupdate", "OnUpdate", "oncomplete", "HeartBeatIn", "easetype", iTween.EaseType.easeInQuad));
        }

        void OnUpdate(float val)
        {
            // Scales relative to the scale captured in Start, so a starting scale of 2 peaks at 3.
            coreParticle.transform.localScale = initScale1 * val;
        }
    }
}
