using UnityEngine;

namespace TorbeRen
{
    /// <summary>
    /// The analog TV look of the terminus screens, an image effect of its camera. With the DPI fix
    /// its scan lines follow the screen's real pixels.
    /// </summary>
    public class AnalogTVEffectController : MonoBehaviour
    {
        [SerializeField]
        private bool dpiFix = false;

        public bool DpiFix
        {
            get { return dpiFix; }
            set { dpiFix = value; }
        }
    }
}
