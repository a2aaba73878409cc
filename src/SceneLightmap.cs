/*
 * Serializable pair of far and near lightmap textures that can be compared with a Unity
 * LightmapData entry and looked up through LightmapSettingsUtil.
 */
using System;
using UnityEngine;

[Serializable]
public struct SceneLightmap
{
	[SerializeField]
	private Texture2D _lightmapFar;

	[SerializeField]
	private Texture2D _lightmapNear;

	public Texture2D LightmapFar
	{
		get
		{
			return _lightmapFar;
		}
		set
		{
			_lightmapFar = value;
		}
	}

	public Texture2D LightmapNear
	{
		get
		{
			return _lightmapNear;
		}
		set
		{
			_lightmapNear = value;
		}
	}

	public bool Equals(LightmapData data)
	{
		return _lightmapNear == data.lightmapNear && _lightmapFar == data.lightmapFar;
	}

	public int FindLightmapIndex()
	{
		return LightmapSettingsUtil.GetIndex(_lightmapFar, _lightmapNear);
	}

	/// <summary>
	/// Valid when at least one of the two textures is assigned.
	/// </summary>
	public bool IsValid()
	{
		return _lightmapFar != null || _lightmapNear != null;
	}
}
