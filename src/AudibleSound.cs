using UnityEngine;

/// <summary>
/// AudibleSound. Represents a mix of sounds in defined distances (min and max).
/// </summary>
public class AudibleSound
{
	float m_intensity;
	float m_minDistance;
	float m_maxDistance;

	/// <summary>
	/// Starts with every value at zero.
	/// </summary>
	public AudibleSound()
	{
		Silence();
	}
	
	public AudibleSound( float intensity, float minDistance, float maxDistnace )
	{
		m_intensity = intensity;
		m_minDistance = minDistance;
		m_maxDistance = maxDistnace;
	}

	/// <summary>
	/// Gets the distance based noise attenuation.
	/// </summary>
	/// <value>Noise intensity.</value>
	public float Intensity
	{
		get
		{
			return m_intensity;
		}
	}
	public float MinDistance
	{
		get
		{
			return m_minDistance;
		}
	}
	public float MaxDistance
	{
		get
		{
			return m_maxDistance;
		}
	}

	/// <summary>
	/// Silence all sounds.
	/// </summary>
	public void Silence()
	{
		m_intensity = 0.0f;
		m_minDistance = 0.0f;
		m_maxDistance = 0.0f;
	}

	/// <summary>
	/// Mixs the sounds.
	/// </summary>
	/// <param name="intensity">Sound intensity.</param>
	/// <param name="minDistance">Minimum distance.</param>
	/// <param name="maxDistance">Max distance.</param>
	public void MixSound(float intensity, float minDistance, float maxDistance)
	{
		// Each value keeps its own maximum, so intensity, min and max distance may come from
		// different sounds. A value replaces the stored one only if it is larger by more than
		// Mathf.Epsilon, so after Silence, negative inputs are never kept.
		if( intensity > m_intensity + Mathf.Epsilon )
		{
			m_intensity = intensity;
		}

		if( minDistance > m_minDistance + Mathf.Epsilon )
		{
			m_minDistance = minDistance;
		}

		if( maxDistance > m_maxDistance + Mathf.Epsilon )
		{
			m_maxDistance = maxDistance;
		}
	}
}
