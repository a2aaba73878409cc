namespace RegionVersioningSystem
{
    //> File deletion result codes.
    public enum DeleteResults
    {
        /// <summary>
        /// Deleted is 0; same members as PlatformVersioningSystem.DeleteResults, but a distinct
        /// type.
        /// </summary>
        Deleted,    //!< file was deleted
        NotDeleted, //!< file was not deleted
        NotFound,   //!< file not found to delete
    };
}
