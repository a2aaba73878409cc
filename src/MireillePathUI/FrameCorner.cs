/*
 * Records the image's local position on wake so it can be read through initPosition, then tints
 * the image with the manager's text colour on start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MireillePathUI
{
    [RequireComponent(typeof(Image))]
    public class FrameCorner : MonoBehaviour
    {
        Vector3 m_initPosition;

        public Vector3 initPosition
        {
            get { return m_initPosition; }
        }

        void Awake()
        {
            m_initPosition = transform.localPosition;
        }

        void Start()
        {
            GetComponent<Image>().color = Singleton<Manager>.Instance.TextColor;
        }
    }
}
