/*
 * Identifies a device by a manufacturer code and a device ID; Equals needs both fields to match.
 */
using System;
using UnityEngine;

namespace PCI
{
	[Serializable]
	public struct Id
	{
		[SerializeField]
		[DisplayAsEnum(typeof(EManufacturers))]
		public int manufacturer;

		[SerializeField]
		[Hex]
		public int deviceID;

		public bool Equals(Id other)
		{
			return other.manufacturer == this.manufacturer && other.deviceID == this.deviceID;
		}
	}
}
