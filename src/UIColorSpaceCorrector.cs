/*
 * Exposes two cameras assigned in the inspector; SetEnableState turns the whole GameObject on or
 * off.
 */
using UnityEngine;

public class UIColorSpaceCorrector : MonoBehaviour
{
	#region Inspector Vars
	
	[SerializeField]
	private Camera _encodeGammaCam = null;
	
	[SerializeField]
	private Camera _decodeGammaCam = null;
	
	#endregion
	
	#region Public Properties
	
	public Camera EncodeGammaCam
	{
		get
		{
			return _encodeGammaCam;
		}
	}
	
	public Camera DecodeGammaCam
	{
		get
		{
			return _decodeGammaCam;
		}
	}
	
	#endregion
	
	#region External API
	
	/// <summary>
	/// Deactivating the GameObject also deactivates every child under it.
	/// </summary>
	public void SetEnableState( bool enabled )
	{
		gameObject.SetActive( enabled );
	}
	
	#endregion
}
