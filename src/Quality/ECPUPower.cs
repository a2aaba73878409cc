namespace Quality
{
    //! Possible CPU mark values.
    public enum ECPUPower
    {
        /// <summary>
        /// The gap between 100 and 300 leaves room for levels in between.
        /// </summary>
        VeryLow = 100,
        Normal = 300,
    }
}
