/*
 * Limits a Water component's mode to the highest mode the water quality setting allows. When the
 * setting is VeryLow or below, the whole object is destroyed instead. MaximumQuality turns the
 * setting into that limit, and ReduceQualityTo applies it.
 */
using System;
using UnityEngine;

public class WaterQualityModifier : MonoBehaviour
{
    private Water.WaterMode GetHighestWaterMode(Quality.EWater userSetting)
    {
        Water.WaterMode result;
        if (userSetting == Quality.EWater.High)
        {
            result = Water.WaterMode.Refractive;
        }
        else if (userSetting == Quality.EWater.Medium)
        {
            result = Water.WaterMode.Reflective;
        }
        else
        {
            result = Water.WaterMode.Simple;
        }
        return result;
    }

    public static Water.WaterMode MaximumQuality
    {
        get
        {
            Water.WaterMode result;
            // The setting maps by order: Low or below gives Simple, Medium gives Reflective, and
            // anything higher gives Refractive.
            if (Quality.Water.EValue <= Quality.EWater.Low)
            {
                result = Water.WaterMode.Simple;
            }
            else if (Quality.Water.EValue <= Quality.EWater.Medium)
            {
                result = Water.WaterMode.Reflective;
            }
            else
            {
                result = Water.WaterMode.Refractive;
            }
            return result;
        }
    }

    private void Start()
    {
        // Any setting above VeryLow keeps the object and lowers its mode only if needed. A missing
        // Water component is skipped.
        if (Quality.Water.EValue > Quality.EWater.VeryLow)
        {
            Water component = base.GetComponent<Water>();
            if (component != null)
            {
                WaterQualityModifier.ReduceQualityTo(component, WaterQualityModifier.MaximumQuality);
            }
        }
        else
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    private static void ReduceQualityTo(Water water, Water.WaterMode waterMode)
    {
        // The mode is only ever lowered. A water already at or below the limit keeps its own mode.
        if (water.m_WaterMode > waterMode)
        {
            water.m_WaterMode = waterMode;
        }
    }
}
