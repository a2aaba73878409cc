/*
 * VSync category that keeps its own instance value in the range 0 to 2 and passes it straight to
 * QualitySettings.vSyncCount. It lists its options in reverse order.
 */
using UnityEngine;


namespace Quality
{
	public class VSync : BaseEnumCategory< VSync , EVSync >
	{
		public VSync()
		{
			_value = 0;
		}


		public override int Value
		{
			get
			{
				return _value;
			}
			set
			{
				// Values outside 0 to 2 are silently ignored, and the previous value is kept.
				if( value >= 0 && value <= 2 )
				{
					_value = value;
				}
			}
		}


		public EVSync EValue
		{
			get
			{
				return (EVSync) _value;
			}
			set
			{
				// This goes through Value so the range check also applies here.
				Value = (int) value;
			}
		}


		public override string GetSerialID()
		{
			return "vsync";
		}


		protected override string GetLocID()
		{
			return "QualityCategory81272664";
		}


		/// <summary>
		/// The names and the values below are both reversed, so each name stays paired with its
		/// value.
		/// </summary>
		public override string[] GetLocalizedValueNames()
		{
			string[] locNames = base.GetLocalizedValueNames();
			System.Array.Reverse( locNames );
			return locNames;
		}


		public override int[] GetSelectableValues()
		{
			int[] values = base.GetSelectableValues();
			System.Array.Reverse( values );
			return values;
		}


		public override void Apply()
		{
			QualitySettings.vSyncCount = _value;
		}
	}
}
