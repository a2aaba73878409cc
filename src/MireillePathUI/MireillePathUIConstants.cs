/*
 * Holds the string names shared by the path interface: dialog cue pieces, and sound effect cue
 * names with their cue sheet. A full dialog cue is the prefix, then a character name, then one
 * suffix, so every suffix starts with an underscore.
 */
namespace MireillePathUI {

    public class Dialog {

        /// <summary>
        /// Ends with an underscore, so the character name follows it directly.
        /// </summary>
        public const string CUE_PREFIX = "VO_EP4_Mireille_Wild_";

        public class CueSuffix {

            public const string LOGIN_FIRST = "_Login";
            public const string LOGIN_GENERIC = "_Login_Returning";

            /// <summary>
            /// The intro cue is also used with a two-digit number appended, such as "_Intro02" and
            /// "_Intro03", for the later steps of a guided scan.
            /// </summary>
            public const string ENTER_FIRST = "_Intro";
            public const string ENTER_NO_DATA = "_Enter_NoData";
            public const string ENTER_IDLE_NO_DATA = "_Enter_Idle_NoData";
            public const string ENTER_IDLE_SOME_DATA = "_Enter_Idle_SomeData";
            public const string ENTER_IDLE_READY_TO_SEARCH = "_Enter_Idle_ReadyToSearch";

            public const string SEARCH_FAIL_FIRST = "_FirstSearch";
            public const string SEARCH_FAIL_REMAINING_DATA = "_Search_RemainingData";
            public const string SEARCH_FAIL_LARGE_RESULTS = "_Search_LargerResults";
            public const string SEARCH_FAIL_LOW_RESULTS = "_Search_LowResults";
            public const string SEARCH_SUCCESS = "_Found";

            public const string PROFILE_ENTER = "_Profile";
            public const string PROFILE_IDLE = "_Profile_Idle";

            public const string CRIMINAL_RECORD_ENTER = "_CriminalRecord";
            public const string CRIMINAL_RECORD_IDLE = "_CriminalRecord_Idle";
            public const string CRIMINAL_RECORD_ERASED = "_RecordErased";

        }

    }

    public class SoundEffects {

        /// <summary>
        /// Effect cue names, played from the sheet named at the end of this class.
        /// </summary>
        public const string CLICK_SFX = "UI_CH5_MireillePath_Click";
        public const string COMPUTER_AMB = "UI_CH5_MireillePath_ComputerAmbience";
        public const string DELETE_SFX = "UI_CH5_MireillePath_DeleteButton";
        public const string DELETE_NO_SFX = "UI_CH5_MireillePath_DeleteButtonNo";
        public const string DELETE_YES_SFX = "UI_CH5_MireillePath_DeleteButtonYes";
        public const string TAB_SWITCH_SFX = "UI_CH5_MireillePath_TabSwitch";
        public const string EXIT_WARNING_SFX = "UI_CH5_MireillePath_ExitWarning";
        public const string HACKBOX_SFX = "UI_CH5_MireillePath_HackBoxZoom";
        public const string LOGIN_SFX = "UI_CH5_MireillePath_LogIn";
        public const string NO_DATA_OFF_SFX = "UI_CH5_MireillePath_NoDataOff";
        public const string NO_DATA_ON_SFX = "UI_CH5_MireillePath_NoDataOn";
        public const string SEARCH_FAIL_SFX = "UI_CH5_MireillePath_SearchFail";
        public const string SEARCH_SUCCESS_SFX = "UI_CH5_MireillePath_SearchSuccessful";
        public const string SUBWINDOW_CLOSE_SFX = "UI_CH5_MireillePath_SubWindowClose";
        public const string TEXT_SCRUB_SFX = "UI_CH5_MireillePath_TextScrub";
        public const string EPIC_TEXT_SCRUB_SFX = "UI_CH5_MireillePath_TextScrubEpic";
        public const string STARTUP_PREFIX_SFX = "UI_CH5_MireillePath_Startup_";

        /// <summary>
        /// The sheet the audio player requests and plays its effects from. The startup prefix above
        /// is completed with a database name when it plays.
        /// </summary>
        public const string UIMireillePathSFXCueSheet = "UI_MireillePath";

    }

}
