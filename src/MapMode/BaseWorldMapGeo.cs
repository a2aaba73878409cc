/*
 * Abstract map geometry, set up with floor dimensions and collapsed by a progress value.
 */
using UnityEngine;

namespace MapMode
{
    public abstract class BaseWorldMapGeo : MonoBehaviour
    {
        public abstract void Init(float floorHeight, float floorThickness);
        public abstract void SetCollapse(float progress);
    }
}
