using System;
using System.Collections;
using UnityEngine;

namespace TorbeRen
{
    /// <summary>
    /// The camera over the globe: it flies to a location's viewpoint and back to where it started,
    /// calling back when a flight ends. In phase 3 it is focused while it looks at a location.
    /// </summary>
    public class CameraController : Singleton<CameraController>
    {
        public float Phase3_FocusTime = 2f;

        private Vector3 defaultPosition;
        private Quaternion defaultRotation;
        private Action onFinish;
        private Coroutine flight;
        private bool focused;

        public bool IsFocusedPhase3
        {
            get { return focused && TerminusManager.Instance != null && TerminusManager.Instance.CurrentPhase == 3; }
        }

        void Awake()
        {
            defaultPosition = transform.position;
            defaultRotation = transform.rotation;
        }

        /// <summary>
        /// Flies to the target in this time, turning to face the way it faces when focusLook is set;
        /// atEnd runs when it arrives, unless cleared before.
        /// </summary>
        public void FocusOnLocation(Transform target, float time, bool focusLook, Action atEnd)
        {
            Fly(target.position, focusLook ? target.rotation : transform.rotation, time, atEnd);
        }

        /// <summary>
        /// Flies back to where the camera started; unfocuses it when asked.
        /// </summary>
        public void ReturnToDefaultState(float time, bool unfocus)
        {
            if (unfocus)
            {
                SetFocus(false);
            }
            Fly(defaultPosition, defaultRotation, time, null);
        }

        public void SetFocus(bool isFocused)
        {
            focused = isFocused;
        }

        public void ClearOnFinishCallback()
        {
            onFinish = null;
        }

        private void Fly(Vector3 position, Quaternion rotation, float time, Action atEnd)
        {
            if (flight != null)
            {
                StopCoroutine(flight);
            }
            onFinish = atEnd;
            flight = StartCoroutine(Flight(position, rotation, time));
        }

        private IEnumerator Flight(Vector3 position, Quaternion rotation, float time)
        {
            Vector3 startPosition = transform.position;
            Quaternion startRotation = transform.rotation;
            float elapsed = 0f;
            while (elapsed < time)
            {
                float t = Mathf.SmoothStep(0f, 1f, elapsed / time);
                transform.position = Vector3.Lerp(startPosition, position, t);
                transform.rotation = Quaternion.Slerp(startRotation, rotation, t);
                yield return null;
                elapsed += Time.deltaTime;
            }
            transform.position = position;
            transform.rotation = rotation;
            flight = null;

            Action callback = onFinish;
            onFinish = null;
            if (callback != null)
            {
                callback();
            }
        }
    }
}
