/*
 * Evaluates configurable progression gates and applies event-ID changes once a gate passes. Each
 * restriction is active only when configured (a positive hacker level, a non-empty list, a chapter
 * other than Global, a prefix expression or an assigned satisfiable object), and inactive
 * restrictions pass. Three IsSatisfied overloads check against live singletons, a PlayerSaveData,
 * or progression and inventory loadouts, stopping at the first failure. All three then share the
 * chapter, boolean-expression and ISatisfiable checks, which read live state. OnSatisfied applies
 * an optional ProgressionModifier, then this component's own set, unset and toggle lists.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SatisfiableUtil
{
	/// <summary>
	/// Returns the object's own IsSatisfied when it implements ISatisfiable. A null or
	/// non-implementing object yields nullDefault, which is true unless the caller passes false.
	/// </summary>
	public static bool IsSatisfied(Object obj, bool nullDefault = true) 
	{
		ISatisfiable satisfiable = obj as ISatisfiable;
		return satisfiable != null ? satisfiable.IsSatisfied() : nullDefault; 
	}
}

public class ProgressionRestrictions : MonoBehaviour, ISatisfiable
{
	#region ProgressionRequirements
	/// <summary>
	/// A value of 0 or less disables the hacker-level check; otherwise the level must be at least
	/// this value.
	/// </summary>
	[SerializeField]
	private int _hackerLevel;					// level of hacker needed to be at before moving on
	[SerializeField]
	private List<AbilityType> _unlockedAbilities; // Abilities needed to complete a level
	/// <summary>
	/// When true, the gate passes only while the battery is not fully charged.
	/// </summary>
	[SerializeField]
	private bool _lessThanFullBatteryRequired = false; // check if battery is less than full
	[SerializeField]
	private List<string> _itemsRequired;		// item IDs required to complete a level
	[SerializeField]
	private List<string> _itemsRequiredToNotHave;		// item IDs the player must not have
	[SerializeField]
	private List<string> _eventIDsRequiredToBeSet;		// event IDs that need to be triggered before completing a level
	[SerializeField]
	private List<string> _eventIDsRequiredToBeNotSet;		// event IDs that need to be not triggered before completing a level
	/// <summary>
	/// Global means no chapter restriction; any other value must equal ProgressionMgr's current
	/// chapter.
	/// </summary>
	[SerializeField]
	private ProgressionDatabase.EChapter _currentChapterRequired; // checking which chapter we are currently on
	/// <summary>
	/// Optional extra condition, checked last after the chapter and expression checks.
	/// </summary>
	[SerializeField][Interface(typeof(ISatisfiable))]
	private Object _satisfiable;
	#endregion

	#region BooleanExpression
	/// <summary>
	/// Prefix-ordered expression tokens, built into _booleanExpression once in Awake.
	/// </summary>
	[SerializeField]
	private BooleanExpressionFactory.BooleanExpressionType[] _prefixExpressionList;
	#endregion

	#region ProgressionModifier
	[SerializeField]
    private List<string> _onSatisfiedSetTheseEventIDs;	// event IDs that need to be triggered on level completion
    [SerializeField]
    private List<string> _onSatisfiedUnsetTheseEventIDs;	// event IDs that need to be untriggered on level completion
    [SerializeField]
    private List<string> _onSatisfiedToggleTheseEventIDs;	// event IDs that need to be toggled on level completion
	/// <summary>
	/// Optional component whose Modify runs before this component's own lists in OnSatisfied.
	/// </summary>
	[SerializeField]
	ProgressionModifier _progressionModifier;
	#endregion

	private BooleanExpression _booleanExpression;

    /// <summary>
    /// The expression is built only here, so later edits to the prefix list are not reflected. With
    /// an empty list, _booleanExpression stays null.
    /// </summary>
    void Awake()
	{
		if (_prefixExpressionList != null && _prefixExpressionList.Length > 0)
		{
			_booleanExpression = BooleanExpressionFactory.CreateFromPrefixList(_prefixExpressionList);
		}
	}

	/// <summary>
	/// True when at least one restriction is configured. With none configured, IsSatisfied()
	/// returns true.
	/// </summary>
	private bool IsRestrictive()
	{
		return (IsRestrictive_HackerLevelRequired()
				|| IsRestrictive_UnlockedAbilitiesRequired()
				|| IsRestrictive_BatteryConditionRequired()
				|| IsRestrictive_ItemsRequired()
				|| IsRestrictive_itemsRequiredToNotHave()
				|| IsRestrictive_EventIDsRequired()
				|| IsRestrictive_CurrentChapterRequired()
				|| IsRestrictive_CustomBooleanExpressionRequired()
				|| IsRestrictive_ISatisfiableRequired());
	}

	private bool IsRestrictive_HackerLevelRequired()
	{
		return _hackerLevel > 0;
	}

	private bool IsRestrictive_UnlockedAbilitiesRequired()
	{
		return (_unlockedAbilities != null &&  _unlockedAbilities.Count > 0);
	}

	private bool IsRestrictive_BatteryConditionRequired()
	{
		return _lessThanFullBatteryRequired;
	}

	private bool IsRestrictive_ItemsRequired()
	{
		return (_itemsRequired != null && _itemsRequired.Count > 0);
	}

	private bool IsRestrictive_itemsRequiredToNotHave()
	{
		return (_itemsRequiredToNotHave != null && _itemsRequiredToNotHave.Count > 0);
	}

	private bool IsRestrictive_EventIDsRequired()
	{
		return
			(
				(_eventIDsRequiredToBeSet != null && _eventIDsRequiredToBeSet.Count > 0)
				||
				(_eventIDsRequiredToBeNotSet != null && _eventIDsRequiredToBeNotSet.Count > 0)
			);
	}
	
	private bool IsRestrictive_CurrentChapterRequired()
	{
		return (_currentChapterRequired != ProgressionDatabase.EChapter.Global);
	}
	
	/// <summary>
	/// Checks only that the prefix list is non-empty. Shared_IsSatisfied also requires the built
	/// expression to exist before evaluating it.
	/// </summary>
	public bool IsRestrictive_CustomBooleanExpressionRequired()
	{
		return _prefixExpressionList != null && _prefixExpressionList.Length > 0;
	}

	public bool IsRestrictive_ISatisfiableRequired()
	{
		return _satisfiable != null;
	}

	/// <summary>
	/// Checks live state in a fixed order, and each step runs only while result is still true. A
	/// missing NetworkMode, AbilityManager or ProgressionMgr fails any check that needs it. For
	/// example, with 3 required and a current level of 2, result becomes false and every later
	/// check is skipped, including the shared ones.
	/// </summary>
	public bool IsSatisfied()
	{
		bool result = true;

		if (IsRestrictive_HackerLevelRequired())
		{
			if (NetworkMode.Instance != null)
			{
				result = (NetworkMode.Instance.hackerLevel >= _hackerLevel);
			}
			else
			{
				result = false;
			}
		}

		if (result && IsRestrictive_UnlockedAbilitiesRequired())
		{
			if (AbilityManager.Instance != null)
			{
				for (int i=0; i < _unlockedAbilities.Count; i++)
				{
					// An ability the manager does not know counts as not unlocked.
					Ability ability = AbilityManager.Instance.GetAbility(_unlockedAbilities[i]);
					if (ability == null || !ability.Unlocked)
					{
						result = false;
						break;
					}
				}
			}
			else
			{
				result = false;
			}
		}

		if (result && IsRestrictive_BatteryConditionRequired())
		{
			if (NetworkMode.Instance != null)
			{
				result = (!NetworkMode.Instance.IsBatteryFullyCharged());
			}
			else
			{
				result = false;
			}
		}
		
		if (result && IsRestrictive_ItemsRequired())
		{
			if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null
				&& GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory != null)
			{
				result = GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory.HasItems(_itemsRequired);
			}
			else
			{
				result = false;
			}
		}
		
		if (result && IsRestrictive_itemsRequiredToNotHave())
		{
			if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null
				&& GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory != null)
			{
				result = !GlobalSingletonWrapper<ProgressionMgr>.Instance.PlayerInventory.HasItems(_itemsRequiredToNotHave);
			}
			else
			{
				result = false;
			}
		}
		
		if (result && IsRestrictive_EventIDsRequired())
		{
			if (GlobalSingletonWrapper<ProgressionMgr>.Instance != null)
			{
				// Every ID in the set list must be triggered and none in the not-set list may be.
				// The second loop runs only if the first passed.
				for (int i=0; i < _eventIDsRequiredToBeSet.Count; i++)
				{
					if (!GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(_eventIDsRequiredToBeSet[i]))
					{
						result = false;
						break;
					}
				}

				if (result)
				{
					for (int i=0; i < _eventIDsRequiredToBeNotSet.Count; i++)
					{
						if (GlobalSingletonWrapper<ProgressionMgr>.Instance.HasEventIDTriggered(_eventIDsRequiredToBeNotSet[i]))
						{
							result = false;
							break;
						}
					}
				}
			}
			else
			{
				result = false;
			}
		}

		if (result)
		{
			result = Shared_IsSatisfied();
		}

		return result;
	}

	/// <summary>
	/// Evaluates saved data instead of live singletons, and a null save fails. The battery check
	/// still needs the live NetworkMode to interpret the saved battery power, and the shared checks
	/// still read the live chapter and objects.
	/// </summary>
	public bool IsSatisfied(PlayerSaveData playerSaveData)
	{
		bool result;

		if (playerSaveData != null)
		{
			result = true;

			if (IsRestrictive_HackerLevelRequired())
			{
				result = playerSaveData.HackerLevel >= _hackerLevel;
			}

			if (result && IsRestrictive_UnlockedAbilitiesRequired())
			{
				for (int i=0; i < _unlockedAbilities.Count; i++)
				{
					if (!playerSaveData.AbilitiesUnlocked.Contains(_unlockedAbilities[i]))
					{
						result = false;
						break;
					}
				}
			}

			if (result && IsRestrictive_BatteryConditionRequired())
			{
				if (NetworkMode.Instance != null)
				{
					result = (!NetworkMode.Instance.IsBatteryFullyCharged(playerSaveData.BatteryPower));
				}
				else
				{
					result = false;
				}
			}

			if (result && IsRestrictive_ItemsRequired())
			{
				MasterInventory inventory = playerSaveData.Inventory;
				if (inventory != null)
				{
					result = inventory.HasItems(_itemsRequired);
				}
				else
				{
					result = false;
				}
			}

			if (result && IsRestrictive_itemsRequiredToNotHave())
			{
				MasterInventory inventory = playerSaveData.Inventory;
				if (inventory != null)
				{
					result = !inventory.HasItems(_itemsRequiredToNotHave);
				}
				else
				{
					result = false;
				}
			}

			if (result && IsRestrictive_EventIDsRequired())
			{
				for (int i=0; i < _eventIDsRequiredToBeSet.Count; i++)
				{
					if (!playerSaveData.EventIDsTriggered.Contains(_eventIDsRequiredToBeSet[i]))
					{
						result = false;
						break;
					}
				}

				if (result)
				{
					for (int i=0; i < _eventIDsRequiredToBeNotSet.Count; i++)
					{
						if (playerSaveData.EventIDsTriggered.Contains(_eventIDsRequiredToBeNotSet[i]))
						{
							result = false;
							break;
						}
					}
				}
			}

			if (result)
			{
				result = Shared_IsSatisfied();
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Evaluates loadout managers and has no battery check. Each required item ID must be in the
	/// loadout, and any forbidden ID present fails the check. A null loadout fails only the checks
	/// that need it.
	/// </summary>
	public bool IsSatisfied(ProgressionLoadoutMgr progressionLoadout, InventoryLoadoutMgr inventoryLoadout)
	{
		bool result = true;

		if (IsRestrictive_HackerLevelRequired())
		{
			if (progressionLoadout != null)
			{
				result = (progressionLoadout.HackerLevel >= _hackerLevel);
			}
			else
			{
				result = false;
			}
		}
		
		if (result && IsRestrictive_UnlockedAbilitiesRequired())
		{
			if (progressionLoadout != null)
			{
				for (int i=0; i < _unlockedAbilities.Count; i++)
				{
					if (!progressionLoadout.UnlockedAbilities.Contains(_unlockedAbilities[i]))
					{
						result = false;
						break;
					}
				}
			}
			else
			{
				result = false;
			}
		}

		if (result && IsRestrictive_ItemsRequired())
		{
			if (inventoryLoadout != null)
			{
				for (int i=0; i < _itemsRequired.Count; i++)
				{
					if (!inventoryLoadout.ItemIDs.Contains(_itemsRequired[i]))
					{
						result = false;
						break;
					}
				}
			}
			else
			{
				result = false;
			}
		}
		
		if (result && IsRestrictive_itemsRequiredToNotHave())
		{
			if (inventoryLoadout != null)
			{
				for (int i=0; i < _itemsRequiredToNotHave.Count; i++)
				{
					if (inventoryLoadout.ItemIDs.Contains(_itemsRequiredToNotHave[i]))
					{
						result = false;
						break;
					}
				}
			}
			else
			{
				result = false;
			}
		}

		if (result && IsRestrictive_EventIDsRequired())
		{
			if (progressionLoadout != null)
			{
				for (int i=0; i < _eventIDsRequiredToBeSet.Count; i++)
				{
					if (!progressionLoadout.TriggeredProgressionEventIDs.Contains(_eventIDsRequiredToBeSet[i]))
					{
						result = false;
						break;
					}
				}

				if (result)
				{
					for (int i=0; i < _eventIDsRequiredToBeNotSet.Count; i++)
					{
						if (progressionLoadout.TriggeredProgressionEventIDs.Contains(_eventIDsRequiredToBeNotSet[i]))
						{
							result = false;
							break;
						}
					}
				}
			}
			else
			{
				result = false;
			}
		}

		if (result)
		{
			result = Shared_IsSatisfied();
		}

		return result;
	}

	/// <summary>
	/// Runs the checks common to all overloads in order: chapter, then the prefix expression if it
	/// was built, then the assigned ISatisfiable. The chapter always comes from the live
	/// ProgressionMgr instance.
	/// </summary>
	private bool Shared_IsSatisfied()
	{
		bool result = true;
		
		if (IsRestrictive_CurrentChapterRequired())
		{
			result = (_currentChapterRequired == GlobalSingletonWrapper<ProgressionMgr>.Instance.CurrentChapter);
		}
		
		if (result && IsRestrictive_CustomBooleanExpressionRequired()
		    && _booleanExpression != null)
		{
			result = _booleanExpression.IsTrue();
		}

		if (result && IsRestrictive_ISatisfiableRequired())
		{
			result = ((ISatisfiable)(object)_satisfiable).IsSatisfied();
		}

		return result;
	}

	/// <summary>
	/// Applies the modifier, then the set, unset and toggle lists, each through ProgressionMgr's
	/// validation. Order matters: an ID in both the set and toggle lists ends untriggered, because
	/// it is set and then toggled off.
	/// </summary>
	public void OnSatisfied()
	{
		if (_progressionModifier != null)
		{
			_progressionModifier.Modify();
		}
		if (_onSatisfiedSetTheseEventIDs != null && _onSatisfiedSetTheseEventIDs.Count > 0)
		{
			for (int i = 0; i < _onSatisfiedSetTheseEventIDs.Count; i++)
			{
				GlobalSingletonWrapper<ProgressionMgr>.Instance.SetEventIDToTriggered(_onSatisfiedSetTheseEventIDs[i]);
			}
		}

		if (_onSatisfiedUnsetTheseEventIDs != null && _onSatisfiedUnsetTheseEventIDs.Count > 0)
		{
			for (int i = 0; i < _onSatisfiedUnsetTheseEventIDs.Count; i++)
			{
				GlobalSingletonWrapper<ProgressionMgr>.Instance.UnsetEventIDFromTriggered(_onSatisfiedUnsetTheseEventIDs[i]);
			}
		}

		if (_onSatisfiedToggleTheseEventIDs != null && _onSatisfiedToggleTheseEventIDs.Count > 0)
		{
			for (int i = 0; i < _onSatisfiedToggleTheseEventIDs.Count; i++)
			{
				GlobalSingletonWrapper<ProgressionMgr>.Instance.ToggleEventID(_onSatisfiedToggleTheseEventIDs[i]);
			}
		}
	}

	/// <summary>
	/// Ignores the collider and applies the same changes as OnSatisfied().
	/// </summary>
	public void OnSatisfied(Collider other)
	{
		OnSatisfied();
	}
}
