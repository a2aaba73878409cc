/*
 * On Start, when not in gamepad mode, enables this object's standalone and touch input modules. It
 * skips any module that is absent and never disables one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EnableInputModulesBasedOnPlatform : MonoBehaviour
{
	void Start()
	{
		if (InGameOptions.Instance.GamepadMode)
		{
			return;
		}

		BaseInputModule[] inputModulesToConsider = new BaseInputModule[]
		{
			GetComponent<StandaloneInputModule>(),
			GetComponent<TouchInputModule>(),
		};

		for (int i = 0; i < inputModulesToConsider.Length; i++)
		{
			if (inputModulesToConsider[i] != null)
			{
				inputModulesToConsider[i].enabled = true;
			}
		}
	}
}
