/*
 * Each LateUpdate, after this frame's Update calls and animation have set the serialized values,
 * every float and then every color is written by shader property name onto each material in the
 * list, in list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Passes its shader parameters on to every target material each frame, so the materials follow
/// values animated on this object.
/// </summary>
public class MaterialParameterPasser : MonoBehaviour
{
    [Serializable]
    public class FloatParameter
    {
        public string name;
        public float value;
    }

    [Serializable]
    public class ColorParameter
    {
        public string name;
        public Color value;
    }

    [SerializeField]
    private List<Material> targetMaterials = new List<Material>();
    [SerializeField]
    private List<FloatParameter> floatParameters = new List<FloatParameter>();
    [SerializeField]
    private List<ColorParameter> colorParameters = new List<ColorParameter>();

    /// <summary>
    /// Returns the live list rather than a copy, so callers can add or remove targets and the next
    /// LateUpdate will use them.
    /// </summary>
    public List<Material> TargetMaterials
    {
        get { return targetMaterials; }
    }

    private void LateUpdate()
    {
        for (int i = 0; i < targetMaterials.Count; ++i)
        {
            Material material = targetMaterials[i];
            // Unassigned or destroyed entries are skipped, so the remaining materials still get
            // their values.
            if (material == null)
            {
                continue;
            }
            for (int j = 0; j < floatParameters.Count; ++j)
            {
                material.SetFloat(floatParameters[j].name, floatParameters[j].value);
            }
            for (int j = 0; j < colorParameters.Count; ++j)
            {
                material.SetColor(colorParameters[j].name, colorParameters[j].value);
            }
        }
    }
}
