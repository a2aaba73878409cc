namespace RegionVersioningSystem
{
    //! Target regions.
    public enum BuildRegion
    {
        /// <summary>
        /// 0x8 is unused; OTHER jumps to 0x10, and each value stays one bit.
        /// </summary>
        NONE = 0,       //!< none
        SCEJ = 0x1,     //!< Sony, Japan
        SCEA = 0x2,     //!< Sony, United States
        SCEE = 0x4,     //!< Sony, Europe
        OTHER = 0x10,   //!< Rest of the world
    };
}
