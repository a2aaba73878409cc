namespace GlobalThreatLevelSystem
{
    /// <summary>
    /// Sensor threat context.
    /// </summary>
    public enum ThreatContext
    {
        /// <summary>
        /// GENERIC is 0, so an unset context defaults to generic.
        /// </summary>
        GENERIC,  //!< No context, sensors will use the levels that were set in an OBlueprintElementContainer.
        CAMERA,   //!< Camera can set different print levels with an OCameraElementContainer.
    };
}
