/*
 * Provides shared audio helpers: a conversion from a linear value to an exponential gain curve,
 * and a line-of-sight occlusion test between a sound source and the listener.
 */
using UnityEngine;

public static class AudioSystem
{
    public const int BusFadeTime = 0; // millis

    public enum SoundCategory
    {
        EFFECTS,
        VOICE,
        MUSIC,
    }

    public static float LinearToLogarithmic(float linear)
    {
        // Since 6.908 is about ln(1000), 1 maps to about 1.0, 0.5 to about 0.0316, and 0 to 0.001.
        return Mathf.Exp(6.908f * linear) / 1000.0f;
    }

    public static bool TestOcclusion(Vector3 source)
    {
        // With no active listener there is nothing to occlude, so the result is false.
        return CriAtomListener.activeListener != null? TestOcclusion(source, CriAtomListener.activeListener.transform.position) : false;
    }

    public static bool TestOcclusion(Vector3 source, Vector3 listener)
    {
        int occlusionCheckLayers = RepubliqueCollision.FSMaterialLayer;
        // This is true when any collider on the given layers crosses the segment from source to
        // listener.
        bool occlude = Physics.Linecast(source, listener, occlusionCheckLayers);
        return occlude;
    }
}
