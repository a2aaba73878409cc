namespace PlatformVersioningSystem
{
    //! Target platforms.
    public enum BuildPlatform
    {
        /// <summary>
        /// Each value is one bit so BuildPlatformFlags can combine them; keep new values powers of
        /// two.
        /// </summary>
        NONE    = 0,        //!< none
        IOS     = 0x1,      //!< iOS, iPad, AppleTV
        PC      = 0x2,      //!< Windows, Mac, Linux
        ANDROID = 0x4,      //!< Android
        AMAZON  = 0x8,      //!< Android, Amazon
        MAC     = 0x10,     //!< OSX Editor
        PS4     = 0x20,     //!< Sony PlayStation 4
        PSP2    = 0x40,     //!< Sony PlayStation Vita
    };
}
