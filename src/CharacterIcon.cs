/*
 * Tracks which icon textures are shown over an actor. Each icon is loaded by name from the
 * Resources "Icons/" folder once and then cached, and each shown icon can carry its own color.
 * ShowIcon adds a texture to the shown set or removes it, and hiding an icon also drops its color.
 * SetIconColor only works on icons that are already shown. Start must run before either method
 * because it creates the dictionaries, and OnSpawned empties them so the component can be reused.
 * Update recomputes a point above the head bone every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterIcon : MonoBehaviour {

    private Dictionary<string, Texture> loadedIcons;
    /// <summary>
    /// Each texture is mapped to itself, so this works as the set of shown icons; only whether a
    /// key is present matters.
    /// </summary>
    private Dictionary<Texture, Texture> activatedIcons;
    /// <summary>
    /// Holds entries only for textures that are in activatedIcons: SetIconColor refuses any other
    /// texture, and hiding an icon removes its color.
    /// </summary>
    private Dictionary<Texture, Color> activatedIconColors;

    private Vector3 iconPosition;

    private float iconDefaultWidth;

    private Transform headBone;
    private float offsetAboveHead = 0.5f;

    #region Monobehaviour Methods
    /// <summary>
    /// Empties the caches for reuse instead of replacing them. The null checks cover a call that
    /// comes before Start has created the dictionaries.
    /// </summary>
    void OnSpawned()
    {
        if(loadedIcons != null)
        {
            loadedIcons.Clear();
        }

        if(activatedIcons != null)
        {
            activatedIcons.Clear();
        }

        if(activatedIconColors != null)
        {
            activatedIconColors.Clear();
        }
    }
    
    // Use this for initialization
	void Start () {
        loadedIcons = new Dictionary<string, Texture>();
        activatedIcons = new Dictionary<Texture, Texture>();
        activatedIconColors = new Dictionary<Texture, Color>();

        Actor actor = GetComponent<Actor>();

        if(actor != null)
        {
            // Stored once here; Update reads it every frame.
            headBone = actor.HeadTransform;
        }
        else
        {
            Debug.LogError("Actor component could not be found.", this);
        }

        // 3.5% of the screen width, taken once: a 1920-pixel screen gives 67.2.
        iconDefaultWidth = Screen.width * 0.035f;
	}
    #endregion

    #region Public Methods
    public void ShowIcon(string iconName, bool show)
    {
        if(show == true)
        {
            // A failed load is not cached, so every later show of that name tries the load again
            // and logs again.
            if(loadedIcons.ContainsKey(iconName) == false)
            {
                Texture icon = Resources.Load("Icons/" + iconName) as Texture;
                
                if(icon != null)
                {
                    loadedIcons.Add(iconName, icon);
                }
                else
                {
                    Debug.LogError("Icon " + iconName + " could not be loaded.", this);
                }
            }

            Texture iconToLoad;
            // When the load failed, TryGetValue leaves iconToLoad null, so the branch below also
            // runs and that call logs two errors.
            loadedIcons.TryGetValue(iconName, out iconToLoad);

            if(iconToLoad != null)
            {
                bool contained = activatedIcons.ContainsKey(iconToLoad);

                // Showing an icon that is already shown changes nothing, and its color is kept.
                if(contained == false)
                {
                    activatedIcons.Add(iconToLoad, iconToLoad);
                }
            }
            else
            {
                Debug.LogError("Icon " + iconName + " loaded is null on dictionary.", this);
            }
        }
        else
        {
            // Hiding a name that was never loaded does nothing and logs nothing.
            if (loadedIcons.ContainsKey(iconName) == true)
            {
                Texture iconToLoad = loadedIcons[iconName];

                if(iconToLoad != null)
                {
                    activatedIcons.Remove(iconToLoad);

                    // The color is removed with the icon, so a later show starts with no color.
                    if(activatedIconColors.ContainsKey(iconToLoad))
                    {
                        activatedIconColors.Remove(iconToLoad);
                    }
                }
                else
                {
                    Debug.LogError("Icon " + iconName + " loaded is null on dictionary.", this);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing, silently, when the name was never loaded or the icon is not shown. A color
    /// already set is overwritten.
    /// </summary>
    public void SetIconColor(string iconName, Color color)
    {
        Texture icon;
        loadedIcons.TryGetValue(iconName, out icon);
        
        if (icon != null)
        {
            if (activatedIcons.ContainsKey(icon) == true)
            {
                if (activatedIconColors.ContainsKey(icon) == true)
                {
                    activatedIconColors[icon] = color;
                }
                else
                {
                    activatedIconColors.Add(icon, color);
                }
            }
        }
    }

    // Update is called once per frame
    void Update () 
    {
        // Set offsetAboveHead (0.5) units straight above the head bone each frame.
        iconPosition = headBone.position + (Vector3.up * offsetAboveHead);
    }
    #endregion
}
