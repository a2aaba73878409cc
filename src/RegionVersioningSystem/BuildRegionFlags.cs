using System;

namespace RegionVersioningSystem
{
    //! Target regions.
    [Flags]
    public enum BuildRegionFlags
    {
        /// <summary>
        /// Mirrors BuildRegion bits with no zero member; SCEA | SCEE is 0x6.
        /// </summary>
        SCEJ = BuildRegion.SCEJ,    //!< Sony, Japan
        SCEA = BuildRegion.SCEA,    //!< Sony, United States
        SCEE = BuildRegion.SCEE,    //!< Sony, Europe
        OTHER = BuildRegion.OTHER,  //!< Rest of the world
    };
}
