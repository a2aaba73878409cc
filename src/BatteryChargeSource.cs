using UnityEngine;

public class BatteryChargeSource : MonoBehaviour
{
	[SerializeThis]
	[SerializeField]
	private int _charge;

	public int Charge
	{
		get
		{
			return _charge;
		}

		set
		{
			if (value < 0)
			{
				value = 0;
			}

			_charge = value;
		}
	}

	/// <summary>
	/// Battery is moved in pellets of 0.1. E.g. a max of 1.0 and a current of 0.73 round to 10 and
	/// 7, so up to 3 pellets (0.3) leave _charge.
	/// </summary>
	public void TransferToPlayer()
	{
		// Availible to recharge based on max battery
		int maxPellets = Mathf.RoundToInt(NetworkMode.Instance.BatteryMax / 0.1f);

		// Available to recharge based on currrent battery
		int currentPellets = Mathf.RoundToInt(NetworkMode.Instance.Battery / 0.1f);

		// Actual difference
		int pelletsToAdd = maxPellets - currentPellets;

		// Adjust pellets
		int pelletsTransferred = Mathf.Min(_charge, pelletsToAdd);
		NetworkMode.Instance.RechargeBattery(pelletsTransferred * 0.1f);
		_charge -= pelletsTransferred;
	}
}
