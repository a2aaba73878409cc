/*
 * Keeps one static isWorkingUI flag, true by default, shared without needing an instance.
 */
using UnityEngine;

namespace TorbeRen
{
	public class UIManager : Singleton<UIManager>
	{
        private static bool _isWorkingUI = true;

        public static bool isWorkingUI
        {
            get { return _isWorkingUI; }
            set { _isWorkingUI = value; }
        }
    }
}
