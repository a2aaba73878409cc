using System;

namespace PlatformVersioningSystem
{
    //! Target platforms.
    [Flags]
    public enum BuildPlatformFlags
    {
        /// <summary>
        /// Members copy BuildPlatform's bits with no zero member, so an empty mask has no name; IOS
        /// | PC is 0x3.
        /// </summary>
        IOS = BuildPlatform.IOS,            //!< iOS, iPad, AppleTV
        PC = BuildPlatform.PC,              //!< Windows, Mac, Linux
        ANDROID = BuildPlatform.ANDROID,    //!< Android
        AMAZON = BuildPlatform.AMAZON,      //!< Android, Amazon
        MAC = BuildPlatform.MAC,            //!< OSX Editor
        PS4 = BuildPlatform.PS4,            //!< Sony PlayStation 4
        PSP2 = BuildPlatform.PSP2,          //!< Sony Vita
    };
}
