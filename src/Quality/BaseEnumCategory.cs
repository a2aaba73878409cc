/*
 * Generic base for categories whose setting is an enum value stored as an int. Each concrete
 * subclass gets one shared instance, and its selectable values and localized names both come from
 * the enum's fields, minus those marked Hidden.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Quality
{
	// 安心安全のStackOverflow ： http://stackoverflow.com/questions/10021623/c-sharp-generic-type-projection-for-a-list
	public abstract class BaseEnumCategory<TImplementer, TEnum> : BaseCategory, ICategory, IEnumCategory where TImplementer : BaseEnumCategory<TImplementer, TEnum>, new()
	{
		/// <summary>
		/// Statics are per closed generic type, so every subclass gets its own Effective instance.
		/// </summary>
		private static TImplementer _effective = new TImplementer ();
		public static TImplementer Effective
		{
			get{ return _effective; }
		}
		
		public override int Value {
			get {
				return _value;
			}
			set{
				_value = value;
			}
		} 
		
		// Hidden属性がセットされた型を一律で除去しています.
		public override string[] GetLocalizedValueNames ()
		{
			var tmp = EnumExtensions.GetLocalizedNames (typeof(TEnum));
			var excludes = EnumExtensions.GetFieldsHaveAttribute<HiddenAttribute> (typeof(TEnum));
			return CamoArrayUtil.Remove<string> (tmp, excludes);
		}
		
		public override string GetLocalizedValueName ()
		{
			return EnumExtensions.GetLocalizedName(_value, typeof(TEnum));
		}
		
		public override int[] GetSelectableValues ()
		{
			// The int[] cast holds only for int-backed enums; other underlying types throw here.
			var tmp = (int[])Enum.GetValues (typeof(TEnum));
			var excludes = EnumExtensions.GetFieldsHaveAttribute<HiddenAttribute> (typeof(TEnum));
			return CamoArrayUtil.Remove<int> (tmp, excludes);
		}
		
		public Type EnumType {
			get {
				return typeof(TEnum);
			}
		}
	}
}
