/// <summary>
/// This class stores all the cue categories' names.
/// Current cue categories list:
/// 
///    Categories
///        |-A_Ambience
///        |-Dialog_MetaTutorial
///        |-Dialog_RealActors
///        |-Dialog_Voice
///        |-Footsteps
///        |-Movement
///        |-Props
///        |-Touch
///        |-Track_Roll
///        |-User_Music
///        |-User_SFX
///        |-User_VO
/// </summary>
public class RepubliqueAudioCategories
{
    /// <summary>
    /// Only six of the categories listed above have constants here. The strings are matched by
    /// exact spelling.
    /// </summary>
    public const string USER_SFX = "User_SFX";
    public const string USER_MUSIC = "User_Music";
    public const string USER_VOICE = "User_VO";
    public const string FOOTSTEPS = "Footsteps";
    public const string MOVEMENT = "Movement";
    public const string PROPS = "Props";
}
