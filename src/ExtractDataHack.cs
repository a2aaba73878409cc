/*
 * Gives the player a configured data item when this BioHack is activated. InitCustom sets the
 * hack's type and display name and checks the item ID against the ItemDatabase. HandleActivateHack
 * builds the item for the player, adds it, plays a success or fail sound and switches the
 * component off once it succeeds. HasAbilityToUse allows use only once the Scan ability is
 * unlocked.
 */
using UnityEngine;

public class ExtractDataHack : BioHack {
	#region Editor Exposed Variables
	[SerializeField]
	private string _dataItemID = string.Empty;
	#endregion Editor Exposed Variables

	#region Overriden Functions
	protected override void InitCustom() {
		hackType = hackTypes.ExtractData;
		hackName = "EXTRACT DATA";
		
		// Validate Data Item that will be extracted
		ValidateProperties();
	}
	
	/// <summary>
	/// Each failure (no player, item not constructed, item not added) plays the fail sound and
	/// logs; only a successful add disables the component.
	/// </summary>
	protected override void HandleActivateHack() {
		// Get Player
		Actor player = Actor.GetPlayer();
		if (player != null) {
			BaseItemInstance extractedData;
			
			// Construct Data Item, and add it to the player
			if (ItemDatabase.Instance.ConstructBaseItemInstance(player, _dataItemID, out extractedData, true)) {
				if (player.AddItem(extractedData)) {
					PlaySuccessSound();
						
					// Disable this since we've hacked it
					enabled = false;
				}
				else {
					PlayFailSound();
					Debug.LogWarning("[BioHack][ExtractDataHack] DoHack - Couldn't add Data Item '" + _dataItemID + "'.  May already have it?", this);
				}
			}
			else {
				PlayFailSound();
				Debug.LogError("[BioHack][ExtractDataHack] DoHack - Couldn't construct Data Item '" + _dataItemID + "'.  May be invalid.", this);
			}
		}
		else {
			PlayFailSound();
			Debug.LogError("[BioHack][ExtractDataHack] DoHack - Player actor is null so this data can't be extracted.", this);
		}
	}
	#endregion Overriden Functions
	
	#region Class Functions (Private)
	/// <summary>
	/// Only logs on an invalid ID; initialisation carries on, and the same ID fails again at
	/// construction time.
	/// </summary>
	private void ValidateProperties() {
		// Validate the data item ID
		if (!ItemDatabase.Instance.ValidateBaseItem(_dataItemID)) {
			Debug.LogError("[BioHack][ExtractDataHack] ValidateProperties - Data Item '" + _dataItemID + "' is invalid.", this);
		}
	}
	#endregion Class Functions (Private)

    #region Overriden Functions
    /// <summary>
    /// A missing AbilityManager or Scan ability logs an error and returns false, so the hack reads
    /// as locked rather than throwing.
    /// </summary>
    protected override bool HasAbilityToUse()
    {
        bool unlocked = false;

        AbilityManager abilityManager = AbilityManager.Instance;
        if (abilityManager != null)
        {
            Ability ability = abilityManager.GetAbility(AbilityType.Scan);
            if (ability != null)
            {
                unlocked = ability.Unlocked;
            }
            else
            {
                Debug.LogError("[ExtractDataHack] ScanAbilty could not be found!", this);
            }
        }
        else
        {
            Debug.LogError("[ExtractDataHack] AbilityManager could not be found!", this);
        }

        return unlocked;
    }
    #endregion Overriden Functions
}
