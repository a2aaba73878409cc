/*
 * Holds a three-part version number in two forms: as major, minor and patch integers, and as one
 * decimal in which minor takes the first two places after the point and patch the next two, so
 * 1.2.3 is 1.0203. Equality and hashing use the integers, while the ordering operators and the
 * decimal cast use the decimal.
 */
using UnityEngine;

public class VersionNumber
{
	public VersionNumber ()
	{
		MajorVersionNumber = 0;
		MinorVersionNumber = 0;
		PatchVersionNumber = 0;
		versionNumberDecimal = 0;
	}

	public VersionNumber(int majorVersionNumber, int minorVersionNumber, int patchVersionNumber) : this ()
	{
		MajorVersionNumber = Mathf.Clamp (majorVersionNumber, 0, 100);
		MinorVersionNumber = Mathf.Clamp (minorVersionNumber, 0, 100);
		PatchVersionNumber = Mathf.Clamp (patchVersionNumber, 0, 100);
		// Weights the parts by 1, 1/100 and 1/10000, so 2, 5, 7 gives 2 + 0.05 + 0.0007 = 2.0507.
		versionNumberDecimal = (decimal) majorVersionNumber + ((decimal) minorVersionNumber / 100) + ((decimal) patchVersionNumber / 10000);
	}

	public VersionNumber(decimal version) : this()
	{
		setVersionNumber (version);
	}

	public VersionNumber(string version) : this(decimal.Parse (version))
	{
	}

	/// <summary>
	/// Splits the decimal back into parts by truncation. For 1.0203, major is 1, minor is 0.0203 ×
	/// 100 = 2.03 → 2, and patch is (102.03 − 102) × 100 = 3.
	/// </summary>
	private void setVersionNumber (decimal version)
	{
		versionNumberDecimal = version;
		MajorVersionNumber = (int) versionNumberDecimal;
		MinorVersionNumber = (int) ((versionNumberDecimal - MajorVersionNumber) * 100);
		PatchVersionNumber = (int) (((versionNumberDecimal * 100) - (int) (versionNumberDecimal * 100)) * 100);
	}

	public VersionNumber CreatePatchless() 
	{
		return new VersionNumber (MajorVersionNumber, MinorVersionNumber, 0);
	}

	public override bool Equals (object other)
	{
		return this == (other as VersionNumber);
	}

	public override int GetHashCode ()
	{
		// Packs the parts in the same base-100 layout as the decimal, so equal versions give equal
		// hashes; 1.2.3 hashes to 10203.
		return ((MajorVersionNumber * 100 * 100) + (MinorVersionNumber * 100) + PatchVersionNumber);
	}

	public override string ToString ()
	{
		return string.Format ("[VersionNumber: MajorVersionNumber={0}, MinorVersionNumber={1}, PatchVersionNumber={2}]", MajorVersionNumber, MinorVersionNumber, PatchVersionNumber);
	}

	public int MajorVersionNumber { get; private set; }
	public int MinorVersionNumber { get; private set; }
	public int PatchVersionNumber { get; private set; }

	private decimal versionNumberDecimal;

	public static bool operator == (VersionNumber v1, VersionNumber v2)
	{
		// ReferenceEquals keeps the null checks from calling back into this operator. Two nulls
		// are equal, and exactly one null is unequal.
		if (!ReferenceEquals (v1, null) && !ReferenceEquals (v2, null)) 
		{
			return v1.MajorVersionNumber == v2.MajorVersionNumber && 
				v1.MinorVersionNumber == v2.MinorVersionNumber && 
				v1.PatchVersionNumber == v2.PatchVersionNumber;
		} 
		else if (ReferenceEquals (v1, null) && ReferenceEquals (v2, null))
			return true;
		else 
			return false;
	}

	public static bool operator != (VersionNumber v1, VersionNumber v2)
	{
		return !(v1 == v2);
	}

	public static bool operator > (VersionNumber v1, VersionNumber v2)
	{
		// Reads the stored decimal of both operands, so neither may be null; the same holds for
		// the other ordering operators and the cast.
		return v1.versionNumberDecimal > v2.versionNumberDecimal;
	}

	public static bool operator >= (VersionNumber v1, VersionNumber v2)
	{
		return v1.versionNumberDecimal >= v2.versionNumberDecimal;
	}

	public static bool operator < (VersionNumber v1, VersionNumber v2)
	{
		return v1.versionNumberDecimal < v2.versionNumberDecimal;
	}

	public static bool operator <= (VersionNumber v1, VersionNumber v2)
	{
		return v1.versionNumberDecimal <= v2.versionNumberDecimal;
	}

	public static explicit operator decimal (VersionNumber versionNumber)
	{
		return versionNumber.versionNumberDecimal;
	}
}
