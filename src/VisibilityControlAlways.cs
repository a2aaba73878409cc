/*
 * Registers a VectorLine with VectorManager's visibility tracking and draws it once; on destroy it
 * unregisters and destroys the line, at most once.
 */
using UnityEngine;
using Vectrosity;

[AddComponentMenu ("Vectrosity/VisibilityControlAlways")]
public class VisibilityControlAlways : MonoBehaviour
{
	private RefInt m_objectNumber;
	private VectorLine m_vectorLine;
	private bool m_destroyed;

	public RefInt objectNumber {
		get { return m_objectNumber; }
	}

	public void Setup (VectorLine line)
	{
		// VisibilitySetup fills m_objectNumber, whose index the draw call then needs, so this
		// order is required.
		VectorManager.VisibilitySetup (transform, line, out m_objectNumber);
		VectorManager.DrawArrayLine2 (m_objectNumber.i);
		m_vectorLine = line;
	}

	void OnDestroy ()
	{
		// The flag keeps the removal and line destruction from running a second time.
		if (m_destroyed) {
			return;
		}

		m_destroyed = true;
		VectorManager.VisibilityRemove (m_objectNumber.i);
		VectorLine.Destroy (ref m_vectorLine);
	}
}
