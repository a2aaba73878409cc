namespace ShaderVersioningSystem
{
    /// <summary>
    /// Version information.
    /// </summary>
    public enum ShaderVersion
    {
        /// <summary>
        /// PhysicallyBased is 0, so an unset version reads as physically based.
        /// </summary>
        PhysicallyBased,    //!< Used to capture orignial, physically based shader materials
        Mobile,             //!< Used to capture mobile shader materials
    };
}
