/*
 * Defines consumable inventory items built from XML definition records, which
 * ConstructDataContainer loads and saves the same way as the collectible records. The constructor
 * copies a record's type, stack amount and UI flag. CanConsume tests the quantity and, for the
 * three battery types, the battery state in NetworkMode. Consume applies the effect and removes
 * one unit. Battery charge amounts come from fixed constants chosen by consumable type.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class ConsumableItem : BaseItemInstance, IConsumable
{
    #region Nested Classes/Enums
	public enum EConsumableType
	{
		Invalid,
		CellphoneBatteryS,
		CellphoneBatteryM,
		CellphoneBatteryL,
		ScrewDriver,
		SaveRibbon
	}
	
	/// <summary>
	/// Root, array and item names fix the layout: ConsumableCollection, then Consumables, then one
	/// Consumable element per record.
	/// </summary>
	[XmlRoot("ConsumableCollection")]
    public class ConstructDataContainer
    {
        [XmlArray("Consumables")]
        [XmlArrayItem("Consumable")]
        public List<ConsumableItem.ConstructData> Consumables = new List<ConsumableItem.ConstructData>();

		public void	Save(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                using (XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;

                    XmlSerializer serializer = new XmlSerializer(typeof(ConsumableItem.ConstructDataContainer));
                    serializer.Serialize(writer, this);
                }
            }
        }
		
		public	static ConstructDataContainer Load(string path)
		{
			//Instantiate a TextAsset object to store serialized collection
			TextAsset targetFile = (TextAsset) Resources.Load(path);
			
			//Open stream and read it to end
			using (MemoryStream memoryStream = new MemoryStream(targetFile.bytes))
			{
				using (XmlTextReader reader = new XmlTextReader(memoryStream))
				{
					reader.XmlResolver = null;

					//Retrieve XML text
					XmlSerializer serializer = new XmlSerializer(typeof(ConsumableItem.ConstructDataContainer));
					
					try
					{
						//Deserialize text
						return serializer.Deserialize(reader) as ConsumableItem.ConstructDataContainer;
					}
					catch (System.Exception exception)
					{
						Debug.LogError("[CRASH] Object definition " + path + " threw the following exception:");
						Debug.LogException(exception);
						return null;
					}
				}
			}
		}
    }

    public class ConstructData
	{
		[XmlAttribute("id")]			    public string _id				  = "ConsumableID";
		[XmlAttribute("consumableType")]	public EConsumableType	_consumableType;
		/// <summary>
		/// Used both as the fallback starting quantity and as the value GetDefaultStackAmount
		/// returns. Records without the attribute keep 1.
		/// </summary>
		[XmlAttribute("stackAmount")]		public int	   _stackAmount       = 1;
		[XmlAttribute("isConsumableThroughUI")] public bool _isConsumableThroughUI  = true;
	}
	#endregion

	const   float		_batteryChargeSmall = 0.2f;
	const   float		_batteryChargeMedium = 0.4f;
	const	float		_batteryChargeLarge = 0.8f;

	private	EConsumableType	_consumableType;
	private int				_stackAmount = 1;
	
	private bool _isConsumableThroughUI = true;

	private ConsumableItem() {}

	public ConsumableItem(Actor owner, BaseItem baseItem, ConstructData constructData, int quantity = 0)
	{
		// A quantity below 1 takes the record's stack amount, read directly from constructData. At
		// this point GetDefaultStackAmount would still return the field's initial 1, because
		// _stackAmount is assigned only after Initialize. For example, stackAmount 3 with quantity
		// 0 starts at 3.
		int initQty = (quantity < 1 ? constructData._stackAmount : quantity);
		Initialize(owner, baseItem, initQty);
		
		_consumableType       = constructData._consumableType;
		_stackAmount          = constructData._stackAmount;
		_isConsumableThroughUI = constructData._isConsumableThroughUI;
	}

	public ConsumableItem.EConsumableType	ConsumableType
	{
		get { return (_consumableType); }
	}
	
	public bool IsConsumableThroughUI
	{
		get { return (_isConsumableThroughUI); }
	}
	
	public bool	CanConsume()
	{
		if (Quantity <= 0)
			return false;
		
		switch (_consumableType)
		{
			case EConsumableType.CellphoneBatteryS:
			case EConsumableType.CellphoneBatteryM:
			case EConsumableType.CellphoneBatteryL:
				// Batteries can be used only when a NetworkMode instance exists and its battery is
				// not full. With no instance the answer is false and no audio plays.
				bool canConsume  = (null != NetworkMode.Instance ? !NetworkMode.Instance.IsBatteryFullyCharged() : false);
				if (!canConsume && null != NetworkMode.Instance)
				{
					NetworkMode.Instance.PlayNegativeBatteryAudio();
				}
				return canConsume;
			case EConsumableType.ScrewDriver:
			case EConsumableType.SaveRibbon:
				return true;
			// Types without a case, including Invalid, are logged and refused.
			default:
				Debug.LogError("[ConsumableItem] CanConsume - Unrecognized consumable type for '" + BaseItem.ID + "'.");
				return false;
		}
	}
	
	public	override	int	GetDefaultStackAmount()	
	{ 
		return (_stackAmount); 
	}
	

	public	bool	Consume()
	{
		bool consumed;
		
		switch (_consumableType)
		{
			case EConsumableType.CellphoneBatteryS:
			case EConsumableType.CellphoneBatteryM:
			case EConsumableType.CellphoneBatteryL:
				// Recharges by 0.2, 0.4 or 0.8 for the S, M and L battery. Consume does not repeat
				// CanConsume's quantity and battery checks.
				NetworkMode.Instance.RechargeBattery(GetBatteryRechargeAmount());
				consumed = true;
				break;
			case EConsumableType.ScrewDriver:
			case EConsumableType.SaveRibbon:
				consumed = true;
				break;
			default:
				Debug.LogError("[ConsumableItem] Consume - Tried to consume '" + BaseItem.ID + "' but it doesn't have a valid Consumable type specified.");
				consumed = false;
				break;
		}
		
		// Quantity drops by one only when the type was recognized, so an unrecognized type leaves
		// the stack unchanged.
		if (consumed)
			AdjustQuantity(-1);
		
		return consumed;
	}

	/// <summary>
	/// Return the battery recharge amount given an item type. Returns 0 for types that don't recharge the battery.
	/// </summary>
	public static float GetBatteryRechargeAmount(EConsumableType consumableType)
	{
		// Non-battery types log an error and return 0, so callers get no charge instead of an
		// exception.
		switch (consumableType)
		{
			case EConsumableType.CellphoneBatteryS:
				return _batteryChargeSmall;
			case EConsumableType.CellphoneBatteryM:
				return _batteryChargeMedium;
			case EConsumableType.CellphoneBatteryL:
				return _batteryChargeLarge;
			default:
				Debug.LogError("[ConsumableItem] GetBatteryRechargeAmount - Consumable type '" + consumableType.ToString() + "' doesn't allow for battery recharging.");
				return (0.0f);
		}
	}

	/// <summary>
	/// Return the battery recharge amount for an item of this type.
	/// </summary>
	private	float	GetBatteryRechargeAmount()
	{
		// Instance overload that passes this item's own type to the static lookup.
		return GetBatteryRechargeAmount(_consumableType);
	}
}
