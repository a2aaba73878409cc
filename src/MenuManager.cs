using System.Collections.Generic;

/// <summary>
/// Singleton stack of open menus. The menu registered last has focus.
/// </summary>
public class MenuManager
{
	private List<IAbstractMenu> _activeMenuStack;
	//Singleton Start
	private MenuManager()
	{
		_activeMenuStack = new List<IAbstractMenu>();
	}
	static MenuManager _instance = null;
	
	public static MenuManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new MenuManager();
			}
			return _instance;
		}
	}
	//Singleton End
	
	public void RegisterAsActive(IAbstractMenu menu)
	{
		// Removing first keeps each menu in the list once and moves a re-registered menu to the
		// top.
		if (menu != null)
		{
			//remove duplicates
			_activeMenuStack.Remove(menu);
			_activeMenuStack.Add(menu);
		}
	}
	
	public void UnregisterAsActive(IAbstractMenu menu)
	{
		bool isRemoved = _activeMenuStack.Remove(menu);
		if (!isRemoved)
		{
			//This menu tries to unregister while it's not in the active list ! this is bad
		}
	}
	
	/// <summary>
	/// Returns null when no menu is registered.
	/// </summary>
	public IAbstractMenu GetMenuWithFocus()
	{
		IAbstractMenu menuWithFocus;
		
		if(_activeMenuStack.Count > 0)
		{
			menuWithFocus = _activeMenuStack[_activeMenuStack.Count - 1];
		}
		else
		{
			menuWithFocus = null;
		}
		return menuWithFocus;
	}
}
