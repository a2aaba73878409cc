// Stand-in for UnityEngine.UI.Graphic: the base of UI elements that draw, keeping their colour and material.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public RectTransform rectTransform
		{
			get
			{
				if (!(transform is RectTransform))
					gameObject.AddComponent<RectTransform>();
				return (RectTransform)transform;
			}
		}
	}
}
