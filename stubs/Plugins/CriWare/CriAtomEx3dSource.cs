// Stand-in for CRI ADX2's CriAtomEx3dSource: the 3D positioning settings of a sound source.
public class CriAtomEx3dSource
{
	private const float DefaultMinDistance = 0f;
	private const float DefaultMaxDistance = 0f;

	private float m_MinDistance = DefaultMinDistance;
	private float m_MaxDistance = DefaultMaxDistance;

	internal CriAtomEx3dSource()
	{
	}

	public void SetMinMaxDistance(float minDistance, float maxDistance)
	{
		m_MinDistance = minDistance;
		m_MaxDistance = maxDistance;
	}

	public void ResetParameters()
	{
		m_MinDistance = DefaultMinDistance;
		m_MaxDistance = DefaultMaxDistance;
	}
}
