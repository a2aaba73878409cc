using UnityEngine;

namespace Drone
{
    /// <summary>
    /// Flies the drone along its recorded flight: the flight animation plays forward or backward at
    /// the speed the controls set, between -1 and 1, and stops at either end. Its UI parts are
    /// active while the drone moves.
    /// </summary>
    public class DroneAnimationSequencer : MonoBehaviour
    {
        [SerializeField]
        private Animation flightAnimation;
        [SerializeField]
        private string flightClip;
        [SerializeField]
        private GameObject[] movingUI;

        private float animationSpeed;

        public float GetAnimationSpeed()
        {
            return animationSpeed;
        }

        public void SetAnimationSpeed(float speed)
        {
            animationSpeed = Mathf.Clamp(speed, -1f, 1f);
        }

        private void Update()
        {
            AnimationState state = flightAnimation != null && !string.IsNullOrEmpty(flightClip) ? flightAnimation[flightClip] : null;
            if (state != null)
            {
                state.speed = 0f;
                state.enabled = true;
                state.weight = 1f;
                float time = Mathf.Clamp(state.time + animationSpeed * Time.deltaTime, 0f, state.length);
                if (time <= 0f || time >= state.length)
                {
                    animationSpeed = 0f;
                }
                state.time = time;
            }
            for (int i = 0; movingUI != null && i < movingUI.Length; i++)
            {
                IDroneAnimationSequencerUI ui = movingUI[i] != null ? movingUI[i].GetComponent<IDroneAnimationSequencerUI>() : null;
                if (ui != null)
                {
                    ui.Active = animationSpeed != 0f;
                }
            }
        }
    }
}
