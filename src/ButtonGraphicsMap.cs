/*
 * Maps Rewired input bindings to button sprite names. Each entry in GraphicControllerMaps covers
 * one controller family and is chosen when a controller name contains its RewiredControllerName,
 * ignoring case; the first match in list order wins. GetAtlas and GetAtlasByGuid return that
 * entry's NGUI atlas. GetGraphic finds the element bound to an action and axis polarity in the
 * Hope player's maps, while GetGraphicByGuid finds it in the input manager's stored joystick maps
 * for a hardware GUID. Both graphic lookups return the matched button's sprite for a GraphicState,
 * or its UGUI sprite when ugui is set, and can write a caption into a Text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Rewired;
using Rewired.Data.Mapping;

public class ButtonGraphicsMap : ScriptableObject
{
	/// <summary>
	/// Selects which sprite name ButtonGraphic.GetGraphic returns.
	/// </summary>
	public enum GraphicState
	{
		Normal,
		Highlight,
		Disabled
	}
	
	[System.NonSerialized]
	private Player _playerInput;

	/// <summary>
	/// Matching is by substring in list order, so a short name placed early takes precedence over
	/// more specific entries after it.
	/// </summary>
	[SerializeField]
	public List<GraphicControllerMap> GraphicControllerMaps;
    public GraphicControllerMap FallbackControllerMap;

	/// <summary>
	/// Graphics for one controller family: an atlas, per-button sprites and an optional default
	/// sprite for buttons without their own.
	/// </summary>
	[System.Serializable]
	public class GraphicControllerMap
	{
		[SerializeField]
		private string _rewiredControllerName;

		[SerializeField]
		private UIAtlas _nguiAtlas;

		[SerializeField]
		private List<ButtonGraphic> _buttonGraphics;

		[SerializeField]
		private ButtonGraphic _defaultGraphic;

		public string RewiredControllerName
		{
			get { return _rewiredControllerName; }
		}
		
		public UIAtlas NGUIAtlas
		{
			get { return _nguiAtlas; }
		}
		
		public List<ButtonGraphic> ButtonGraphics
		{
			get { return _buttonGraphics; }
		}
		
		public ButtonGraphic DefaultGraphic
		{
			get { return _defaultGraphic; }
		}
	}
	
	/// <summary>
	/// ButtonName is compared against Rewired element identifier names; the other strings are
	/// sprite names.
	/// </summary>
	[System.Serializable]
	public class ButtonGraphic
	{
		[SerializeField]
		private string _buttonName;
	
		[SerializeField]
		private string _graphic;

		[SerializeField]
		private string _graphicDisabled;

		[SerializeField]
		private string _graphicHighlight;

		[SerializeField]
		private string _uguiSprite;
		
		public string ButtonName
		{
			get { return _buttonName; }
		}
		
		public string Graphic
		{
			get { return _graphic; }
		}
		
		/// <summary>
		/// The disabled and highlight sprites fall back to the normal Graphic when their field is
		/// null.
		/// </summary>
		public string GraphicDisabled
		{
			get { return _graphicDisabled == null ? _graphic : _graphicDisabled; }
		}
		
		public string GraphicHighlight
		{
			get { return _graphicHighlight == null ? _graphic : _graphicHighlight; }
		}
		
		public string UGUISprite
		{
			get { return _uguiSprite; }
		}

		/// <summary>
		/// Any unlisted enum value takes the default branch and gets the normal sprite.
		/// </summary>
		public string GetGraphic(GraphicState state = GraphicState.Normal)
		{
			switch (state)
			{
				case GraphicState.Disabled:
					return GraphicDisabled;
				case GraphicState.Highlight:
					return GraphicHighlight;
				case GraphicState.Normal:
				default:
					return Graphic;
			}
		}

		public string GetUGUISprite()
		{
			return _uguiSprite;
		}
	}
	
	/// <summary>
	/// Player 0 is fetched from ReInput on first access and cached; while the result is null it is
	/// fetched again on each access.
	/// </summary>
	protected Player PlayerInput
	{
		get
		{
			if(_playerInput == null)
			{
				_playerInput = ReInput.players.GetPlayer(0);
			}
			
			return _playerInput;
		}
	}
	
	/// <summary>
	/// Returns null for a null controller or when no entry's name is contained in the controller's
	/// name.
	/// </summary>
	public UIAtlas GetAtlas(Controller connectedController)
	{
		for(int i = 0; connectedController != null && i < GraphicControllerMaps.Count; i++)
		{
			if( connectedController.name.ToLower().Contains( GraphicControllerMaps[i].RewiredControllerName.ToLower() ) )
			{
				return GraphicControllerMaps[i].NGUIAtlas;
			}
		}

		return null;
	}

	public UIAtlas GetAtlas(string connectedController)
	{
		for(int i = 0; connectedController != null && i < GraphicControllerMaps.Count; i++)
		{
			if( connectedController.ToLower().Contains( GraphicControllerMaps[i].RewiredControllerName.ToLower() ) )
			{
				return GraphicControllerMaps[i].NGUIAtlas;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Resolves the GUID through Rewired's hardware joystick definitions, so the controller need
	/// not be connected; new Guid throws on a malformed string, and an unknown GUID or an unmatched
	/// name logs an error and returns null.
	/// </summary>
	public UIAtlas GetAtlasByGuid(string controllerGuid)
	{
		System.Guid guid = new System.Guid(controllerGuid);
		HardwareJoystickMap joystickMap = RewiredWrapper.Instance.InputManager.dataFiles.GetHardwareJoystickMap(guid);
		if (joystickMap != null)
		{
			for (int i = 0; i < GraphicControllerMaps.Count; i++)
			{
				if (joystickMap.ControllerName.ToLower().Contains(GraphicControllerMaps[i].RewiredControllerName.ToLower()))
				{
					return GraphicControllerMaps[i].NGUIAtlas;
				}
			}
		}

		Debug.LogError("[ButtonGraphicsMap] could not find graphics for or controller does not exist for guid " + controllerGuid);
		return null;
	}

	/// <summary>
	/// The overloads without a state use GraphicState.Normal, and the Controller overloads pass the
	/// controller's name.
	/// </summary>
	public string GetGraphic(string actionName, Pole polarity, Controller connectedController, Text text = null, bool ugui = false)
	{
		return GetGraphic(actionName, polarity, connectedController, GraphicState.Normal, text, ugui);
	}

    public string GetGraphic(string actionName, Pole polarity, string connectedController, Text text = null, bool ugui = false)
    {
        return GetGraphic(actionName, polarity, connectedController, GraphicState.Normal, text, ugui);
    }

	public string GetGraphic(string actionName, Pole polarity, Controller connectedController, GraphicState state, Text text = null, bool ugui = false)
    {
        return GetGraphic(actionName, polarity, connectedController.name, state, text, ugui);
    }

	/// <summary>
	/// Searches every map of the Hope player, then every element map bound to the action, then each
	/// entry matching connectedController, and returns the first specific or default sprite found;
	/// otherwise it clears the caption and returns null.
	/// </summary>
	public string GetGraphic(string actionName, Pole polarity, string connectedController, GraphicState state, Text text = null, bool ugui = false)
	{
		int actionId = ReInput.mapping.GetActionId(actionName);

		if(RewiredWrapper.Hope != null && GraphicControllerMaps != null)
		{
			Rewired.ControllerMap[] maps = RewiredWrapper.Hope.controllers.maps.GetAllMaps();
			for(int ii = 0; ii < maps.Length; ii++)
            {
				if(maps[ii] != null)
				{
					ActionElementMap[] mapsWithAction = maps[ii].GetElementMapsWithAction(actionId);
					if(mapsWithAction != null && mapsWithAction.Length > 0)
					{
						for (int currentMap = 0; currentMap < mapsWithAction.Length; currentMap++)
						{
							if (mapsWithAction[currentMap] != null)
							{
								// Polarity selects the positive or negative side of an axis
								// action, so each direction can show its own sprite.
								if (mapsWithAction[currentMap].actionId == actionId && mapsWithAction[currentMap].axisContribution == polarity)
								{
									for (int i = 0; i < GraphicControllerMaps.Count; i++)
									{
										if (connectedController.ToLower().Contains(GraphicControllerMaps[i].RewiredControllerName.ToLower()))
										{
											for (int j = 0; j < GraphicControllerMaps[i].ButtonGraphics.Count; j++)
											{
												string elementName = mapsWithAction[currentMap].elementIdentifierName.ToLower();
												string nguiName = GraphicControllerMaps[i].ButtonGraphics[j].ButtonName.ToLower();
												// A match needs containment plus a length difference
												// under 4: element 'right stick x' matches button
												// 'right stick' (13 vs 11 characters), but 'left
												// shoulder 2' does not match 'left' (a difference of
												// 11).
												if (elementName.Contains(nguiName) && Mathf.Abs(elementName.Length - nguiName.Length) < 4)
												{
													// A specific sprite needs no caption, so the label
													// is cleared.
													if (text != null)
													{
														text.text = string.Empty;
													}

													if (!ugui)
													{
														return GraphicControllerMaps[i].ButtonGraphics[j].GetGraphic(state);
													}
													else
													{
														return GraphicControllerMaps[i].ButtonGraphics[j].GetUGUISprite();
													}
												}
											}

											// With no specific sprite, the default sprite is used
											// and the element's own name, uppercased, becomes the
											// caption.
											if (GraphicControllerMaps[i].DefaultGraphic != null)
											{
												if (text != null)
												{
													text.text = mapsWithAction[currentMap].elementIdentifierName.ToUpper();
												}

												if (!ugui)
												{
													return GraphicControllerMaps[i].DefaultGraphic.GetGraphic(state);
												}
												else
												{
													return GraphicControllerMaps[i].DefaultGraphic.GetUGUISprite();
												}
											}
										}
									}
								}
							}
						}
					}
				}
            }
		}
		else
		{
			Debug.LogError("[ButtonGraphicsMap] invalid state");
		}

		if (text != null)
		{
			text.text = string.Empty;
		}
		
		return null;
	}

	public string GetGraphicByGuid(string actionName, Pole polarity, string controllerGuid, GraphicState state, Text text = null, bool ugui = false)
	{
		// The caption is cleared first, so every early return leaves no stale text.
		if (text != null)
		{
			text.text = string.Empty;
		}

		if (RewiredWrapper.Instance == null || GraphicControllerMaps == null)
		{
			Debug.LogError("[ButtonGraphicsMap] invalid state");
			return null;
		}

		int actionId = ReInput.mapping.GetActionId(actionName);
		System.Guid guid = new System.Guid(controllerGuid);

		HardwareJoystickMap joystickMap = RewiredWrapper.Instance.InputManager.dataFiles.GetHardwareJoystickMap(guid);
		GraphicControllerMap graphicMap = null;
		if (joystickMap != null)
		{
			// Only the first matching entry is used here, whereas GetGraphic can go on to later
			// matching entries.
			for (int i = 0; i < GraphicControllerMaps.Count; i++)
			{
				if (joystickMap.ControllerName.ToLower().Contains(GraphicControllerMaps[i].RewiredControllerName.ToLower()))
				{
					graphicMap = GraphicControllerMaps[i];
					break;
				}
			}
		}

		if (graphicMap == null)
		{
			Debug.LogError("[ButtonGraphicsMap] could not find graphics for or controller does not exist for guid " + controllerGuid);
			return null;
		}

		// Scans every joystick layout and map category in the input manager's stored user data for
		// this GUID, so the result reflects stored bindings rather than the player's current maps.
		int[] categories = RewiredWrapper.Instance.InputManager.userData.GetMapCategoryIds();
		int[] layouts = RewiredWrapper.Instance.InputManager.userData.GetJoystickLayoutIds();
		for (int currLayout = 0; currLayout < layouts.Length; currLayout++)
		{
			for (int currCategory = 0; currCategory < categories.Length; currCategory++)
			{
				ControllerMap_Editor map = RewiredWrapper.Instance.InputManager.userData.GetJoystickMap(categories[currCategory], guid, layouts[currLayout]);
				if (map == null)
				{
					continue;
				}

				foreach (var actElem in map.ActionElementMaps)
				{
					if (actElem != null)
					{
						if (actElem.actionId == actionId && actElem.axisContribution == polarity)
						{
							// Stored element maps hold only an identifier id, so the name comes
							// from the hardware joystick definition.
							string elementName = joystickMap.GetElementIdentifier(actElem.elementIdentifierId).name.ToLower();
							foreach (var btnElem in graphicMap.ButtonGraphics)
							{
								string nguiName = btnElem.ButtonName.ToLower();
								if (elementName.Contains(nguiName) && Mathf.Abs(elementName.Length - nguiName.Length) < 4)
								{
									if (text != null)
									{
										text.text = string.Empty;
									}

									if (!ugui)
									{
										return btnElem.GetGraphic(state);
									}
									else
									{
										return btnElem.GetUGUISprite();
									}
								}
							}

							if (graphicMap.DefaultGraphic != null)
							{
								if (text != null)
								{
									text.text = elementName.ToUpper();
								}

								if (!ugui)
								{
									return graphicMap.DefaultGraphic.GetGraphic(state);
								}
								else
								{
									return graphicMap.DefaultGraphic.GetUGUISprite();
								}
							}
						}
					}
				}
			}
		}

		return null;
	}
}
