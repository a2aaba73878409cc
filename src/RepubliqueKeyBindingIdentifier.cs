/// <summary>
/// Repulbique game event enums
/// </summary>
public enum RepubliqueKeyBindingIdentifier
{
    INVALID,     

    //Action binding 
    OMNI_TOGGLE,
    WEAPON_SELECT_TOGGLE,
    WEAPON_SELECT_PICKPOCKET,
    WEAPON_SELECT_PEPPER_SPRAY,
    WEAPON_SELECT_TASER,
    WEAPON_SELECT_SLEEP_MINE,
	/// <summary>
	/// Explicit values: PHONE is 21 and PLACE_MINE resets to 7; SPRINT_RUN = 18 makes CLOSE_WINDOW
	/// 19.
	/// </summary>
	WEAPON_SELECT_PHONE = 21,
    PLACE_MINE = 7,
    FIND_HOPE,
    INVENTORY,

    //Map mode actions
    MAP_MODE_TOGGLE = 11,
    MAP_MODE_FLOOR_UP,
    MAP_MODE_FLOOR_DOWN,

    //Movement
    MOVEMENT_LEFT,
    MOVEMENT_RIGHT,
    MOVEMENT_UP,
    MOVEMENT_DOWN,
    MOVEMENT_FORWARD = 22,
    SPRINT_RUN = 18,

    CLOSE_WINDOW,
    PAUSE_MENU_TOGGLE,
};
