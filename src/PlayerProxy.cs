using UnityEngine;

/// <summary>
/// Stands for the player in a scene where the player is not an Actor, so that the time spent
/// there counts as play time.
/// </summary>
public class PlayerProxy : MonoBehaviour
{
    private static PlayerProxy player;

    public static PlayerProxy GetPlayer()
    {
        return player;
    }

    private void OnEnable()
    {
        player = this;
    }

    private void OnDisable()
    {
        if (player == this)
        {
            player = null;
        }
    }
}
