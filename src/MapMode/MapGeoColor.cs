using UnityEngine;

namespace MapMode
{
    public enum MapGeoColor
    { 
      /// <summary>
      /// DEFAULT is 0; the rest count up from 1 to DOUBLEDOOR_LOCKED at 6.
      /// </summary>
      DEFAULT
    // Do not change below in the middle: order of additions is important (must be in order locked -> confined -> secret)
    , SINGLEDOOR_UNLOCKED
    , CONFINEMENT
    , SECRET
    , SINGLEDOOR_LOCKED
    , DOUBLEDOOR_UNLOCKED
    , DOUBLEDOOR_LOCKED
    // Do not change above in the middle
    };
}
