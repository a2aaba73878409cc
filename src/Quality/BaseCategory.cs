/*
 * Base for a quality category that holds an int value, with hooks for saving and for a localized
 * name. A category is saved only when a subclass returns a non-empty serial ID. Its name falls
 * back to the class name when the loc ID is empty or its text is not found.
 */
namespace Quality
{
	public abstract class BaseCategory : ICategory
	{
		/// <summary>
		/// Holds int.MaxValue until a value is assigned.
		/// </summary>
		protected int _value = 2147483647;

		public virtual int Value
		{
			get
			{
				return this._value;
			}
			set
			{
				this._value = value;
			}
		}

		public virtual bool ShouldSerialize
		{
			get
			{
				return !string.IsNullOrEmpty(this.GetSerialID());
			}
		}

		public virtual bool Locked
		{
			get
			{
				return false;
			}
		}

		public virtual string GetSerialID()
		{
			return string.Empty;
		}

		public string GetLocalizedName()
		{
			string text = this.GetLocID();
			if (string.IsNullOrEmpty(text) || !HardcodedLocalizedTextManager.getLocalizedString(text, out text))
			{
				text = base.GetType().Name;
			}
			return text;
		}

		protected virtual string GetLocID()
		{
			return string.Empty;
		}

		public abstract string[] GetLocalizedValueNames();

		public abstract string GetLocalizedValueName();

		public abstract int[] GetSelectableValues();

		public virtual void Apply()
		{
		}
	}
}
