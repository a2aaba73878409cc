using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Class representing a weapon that exists inside a player's inventory.
/// </summary>
public class WeaponItem : BaseItemInstance, IEquippableItem
{
	/// <summary>
	/// One weapon definition as read from the weapon XML; the attribute names are the file format,
	/// so renaming them breaks existing data.
	/// </summary>
	public class ConstructData
	{
		[XmlAttribute("id")]
		public string _id = "WeaponID";

		[XmlAttribute("stackAmount")]
		public int _stackAmount = 1;

		[XmlAttribute("ammoPerShot")]
		public int _ammoPerShot = 1;
	}


	[XmlRoot("WeaponCollection")]
	public class ConstructDataContainer
	{
		[XmlArrayItem("Weapon")]
		[XmlArray("Weapons")]
		public List<ConstructData> Weapons = new List<ConstructData>();


		public void Save(String path)
		{
			// CreateNew throws if the file already exists, so Save never overwrites an earlier
			// export.
			using (FileStream writer = new FileStream(path, FileMode.CreateNew))
			{
				using (XmlTextWriter xmlTextWriter = new XmlTextWriter(writer, Encoding.UTF8))
				{
					xmlTextWriter.Formatting = Formatting.Indented;
					XmlSerializer s = new XmlSerializer(typeof(ConstructDataContainer));
					s.Serialize(xmlTextWriter, this);
				}
			}
		}

		public static ConstructDataContainer Load(String path)
		{
			// The path is a Resources path. The method returns null when deserialization fails, so
			// callers must check the result.
			TextAsset asset = (TextAsset)UnityEngine.Resources.Load(path);

			using (MemoryStream memoryStream = new MemoryStream(asset.bytes))
			{
				using (XmlTextReader xmlTextReader = new XmlTextReader(memoryStream))
				{
					// Turns off resolution of external entities and DTDs, so only the bytes of the
					// asset are parsed.
					xmlTextReader.XmlResolver = null;
					XmlSerializer serializer = new XmlSerializer(typeof(ConstructDataContainer));
					ConstructDataContainer o = null;

					try
					{
						o = serializer.Deserialize(xmlTextReader) as ConstructDataContainer;
					}
					catch (Exception e)
					{
						Debug.LogError("[CRASH] Object definition " + path + " threw the following exception:");
						Debug.LogException(e);
						o = null;
					}

					return o;
				}
			}
		}
	}

	// Backing variable that represents the item to display in the UI / status bar, etc.
	private Weapon _weapon;

	// Infinite ammo mode enables weapons that always have a quantity of one, and never run out of ammo
	private bool _infiniteAmmo = false;

	// Amount of this item to restore to an actor's inventory when the bag is picked up (not necessarily safe to use in-game)
	private int _stackAmount = 1;

	// Amount of resource used when firing this weapon
	private int _ammoPerShot = 1;

	#region Ctors

	// No default ctor
	private WeaponItem()
	{
	}

	// Present these constructor(s) for construction from the item database
	public WeaponItem(Actor owner, BaseItem baseItem, ConstructData constructData, int quantity = 0)
	{
		// A quantity below 1 means "use the definition's stack amount". For example, quantity 0
		// with a stackAmount of 5 starts at 5.
		int actualQtyToSet = (quantity < 1) ? constructData._stackAmount : quantity;

		// Base instantiation
		Initialize(owner, baseItem, actualQtyToSet);

		// Local instantiation
		_stackAmount = constructData._stackAmount;
		_ammoPerShot = constructData._ammoPerShot;

		SetupWeaponInstance();
	}

	#endregion // Ctors


	#region Properties

	public Weapon Weapon { get { return _weapon; } }

	public int AmmoPerShot
	{
		get
		{
			return _ammoPerShot;
		}
	}

	public bool InfiniteAmmo
	{
		get
		{
			return _infiniteAmmo;
		}
		set
		{
			MessageQuantityChanged();
			_infiniteAmmo = value;
		}
	}

	#endregion // Properties


	#region Overrides

	public override int GetDefaultStackAmount()
	{
		return _stackAmount;
	}

	public override bool AdjustQuantity(int delta)
	{
		bool retVal;

		// A zero delta reports success without touching the base quantity or the weapon.
		if (delta != 0)
		{
			retVal = base.AdjustQuantity(delta);

			// Only the weapon the owner has equipped refreshes its loaded ammo after a change.
			if (retVal && Owner.GetEquippedWeaponItem() == this)
			{
				_weapon.OnAmmoLoaded();
			}
		}
		else
		{
			retVal = true;
		}

		return retVal;
	}

	public override void OnOwnerTransferring()
	{
		Owner.WeaponTransferringOwnership(this);
	}

	public override void OnOwnerTransferred()
	{
		// Infinite ammo never carries over to a new owner, and the Weapon component is fetched
		// again from that owner.
		_infiniteAmmo = false;
		SetupWeaponInstance();
	}

	#endregion // Overrides

	/// <summary>
	/// Sets up a new weapon instance based on the current owner and weapon name.
	/// </summary>
	public void SetupWeaponInstance()
	{
		if (Owner != null)
		{
			// Looked up on the owner by the item ID; this may come back null, in which case no
			// association is made.
			_weapon = Owner.GetWeapon(BaseItem.ID, true);
			if (_weapon != null)
			{
				_weapon.SetBaseItemAssociation(BaseItem);
			}
		}
		else
		{
			_weapon = null;
		}
	}

	public bool CanFire()
	{
		// With infinite ammo the weapon can fire at any quantity, including zero.
		return (Quantity >= _ammoPerShot) || _infiniteAmmo;
	}

	/// <summary>
	/// Fires the weapon.  This will currently reduce the quantity by the correct amount.
	/// </summary>
	public bool Fire()
	{
		if (Owner != null)
		{
			// Short-circuit: infinite ammo never spends quantity. With quantity 3 and ammoPerShot
			// 2, one shot leaves 1 and CanFire then returns false.
			bool didFire = CanFire() && (_infiniteAmmo || AdjustQuantity(-_ammoPerShot));

			// If there are no quantities left for this amount, we need to discard the weapon.
			// (Except in gamepad mode, where we actually want to keep the ammo out, but empty.)
			if (!InGameOptions.Instance.GamepadMode && didFire && Quantity == 0)
			{
				Owner.GetInventory().DiscardItem(BaseItem);
			}

			return didFire;
		}
		else
		{
			return false;
		}
	}
}
