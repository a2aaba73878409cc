using System.Collections;
using UnityEngine;

namespace MireillePathUI
{
    /// <summary>
    /// The scanner reticle of the search screen. Sent to a field, it moves onto it and hides, and
    /// the field shows what the scan found; it shows again when the field is done. It scans one
    /// field at a time.
    /// </summary>
    public class Scanner : MonoBehaviour
    {
        [SerializeField]
        private float moveTime = 0.2f;

        private bool scanning;

        /// <summary>
        /// False while another field is being scanned.
        /// </summary>
        public bool AttemptStartScannerHideAnimation(InputFieldObject field)
        {
            if (scanning)
            {
                return false;
            }

            scanning = true;
            StartCoroutine(MoveToFieldAndScan(field));
            return true;
        }

        public void OnScannerShowAnimation()
        {
            scanning = false;
            gameObject.SetActive(true);
        }

        private IEnumerator MoveToFieldAndScan(InputFieldObject field)
        {
            Vector3 start = transform.position;
            Vector3 end = field.transform.position;
            float elapsed = 0f;
            while (elapsed < moveTime)
            {
                transform.position = Vector3.Lerp(start, end, elapsed / moveTime);
                yield return null;
                elapsed += Time.unscaledDeltaTime;
            }
            transform.position = end;

            field.StartCoroutine(field.OnFrameFadeInCoroutine());
            gameObject.SetActive(false);
        }
    }
}
