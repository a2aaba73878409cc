// Stand-in for Curved World's global controller: keeps the bend sizes the code sets; nothing is drawn bent (render only).
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
	public class CurvedWorld_GlobalController : MonoBehaviour
	{
		public float _V_CW_X_Bend_Size_GLOBAL;
		public float _V_CW_Y_Bend_Size_GLOBAL;
	}
}
