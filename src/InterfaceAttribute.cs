using System;
using UnityEngine;


public class InterfaceAttribute : PropertyAttribute
{
	/// <summary>
	/// Stores the type of interface
	/// </summary>
	private Type _iType;
	/// <summary>
	/// The type of interface that is used to filter what objects are shown.
	/// </summary>
	/// <value>The I type.</value>
	public Type IType { get
		{
			return _iType;
		}
	}

	/// <summary>
	/// Limit this serialized object to implementations of the provided interface.
	/// </summary>
	/// <param name="iType">IType.</param>
	public InterfaceAttribute(Type iType)
	{
		// A type that is not an interface is stored as null, so IType can be null and readers must
		// allow for it.
		_iType = iType.IsInterface ? iType : null;
	}
}
