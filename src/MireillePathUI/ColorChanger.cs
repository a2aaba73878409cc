/*
 * While enabled, repeatedly sweeps the colour of the listed images back and forth between two
 * colours. It uses unscaled time, so the sweep keeps running when the game's time scale is zero.
 */
using UnityEngine;
using System.Collections;

namespace MireillePathUI
{
    public class ColorChanger : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.UI.Image[] imgs;

        [SerializeField]
        Color color1;

        [SerializeField]
        Color color2;

        void OnEnable()
        {
            StartCoroutine(ColorChangeCoroutine());
        }

        IEnumerator ColorChangeCoroutine()
        {
            float ratio = 0;
            while (true)
            {
                // At 1.5 per unscaled second, one sweep from color2 to color1 takes about 0.67 s.
                // Once the ratio passes 1 the colours swap, so the next sweep runs back the other
                // way.
                ratio += Time.unscaledDeltaTime * 1.5f;
                Color col = (color1 - color2) * ratio + color2;
                foreach (var img in imgs)
                    img.color = col;


                if (ratio > 1.0f)
                {
                    ratio = 0;
                    Color oldColor1 = color1;
                    color1 = color2;
                    color2 = oldColor1;
                }

                yield return 0;
            }

        }
    }
}
