/*
 * StartFade halts any running fade, then runs a coroutine that sets the start alpha, waits Delay
 * unscaled seconds, lerps each frame by elapsed over time, and lands on the exact target. The fade
 * field holds that coroutine for StopFade and is cleared when the fade is stopped or ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MireillePathUI
{
    /// <summary>
    /// Fades the alpha of its canvas group, or else of its graphic, from one value to another after
    /// a delay, on unscaled time.
    /// </summary>
    public class UguiFadeAnimation : MonoBehaviour
    {
        public float From = 0f;
        public float To = 1f;
        public float Time = 0.5f;
        public float Delay = 0f;

        private Coroutine fade;

        public void StartFade()
        {
            StartFade(From, To, Time);
        }

        public void StartFade(float from, float to, float time)
        {
            StopFade();
            fade = StartCoroutine(Fade(from, to, time));
        }

        public void StopFade()
        {
            if (fade != null)
            {
                StopCoroutine(fade);
                fade = null;
            }
        }

        private IEnumerator Fade(float from, float to, float time)
        {
            // Applied before the delay, so with From 0 the element stays hidden during the wait.
            SetAlpha(from);
            yield return StartCoroutine(CoroutineUtil.WaitForSecondsUnscaled(Delay));

            float elapsed = 0f;
            // A time of zero or less skips the loop and sets the target at once.
            while (elapsed < time)
            {
                SetAlpha(Mathf.Lerp(from, to, elapsed / time));
                yield return null;
                // Fully qualified because the public field Time hides UnityEngine.Time inside this
                // class.
                elapsed += UnityEngine.Time.unscaledDeltaTime;
            }
            SetAlpha(to);
            fade = null;
        }

        private void SetAlpha(float alpha)
        {
            // A CanvasGroup takes priority over a Graphic on the same object; with neither,
            // nothing changes.
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = alpha;
                return;
            }

            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                Color color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
        }
    }
}
