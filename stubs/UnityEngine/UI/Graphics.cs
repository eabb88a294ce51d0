// Stand-in for UnityEngine.UI (Unity UI): the graphics (Text, Image, RawImage); they keep their values and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		Color m_Color = Color.white;

		[SerializeField]
		Material m_Material;

		public Color color { get { return m_Color; } set { m_Color = value; } }

		public Material materialForRendering
		{
			get
			{
				// With no material set, this stub creates and keeps an empty Material, where Unity
				// falls back to the default UI material.
				if (m_Material == null)
					m_Material = new Material();
				return m_Material;
			}
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		[SerializeField]
		string m_Text = "";

		[SerializeField]
		Font m_Font;

		[SerializeField]
		int m_FontSize = 14;

		public string text { get { return m_Text; } set { m_Text = value; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
	}

	public class Image : MaskableGraphic
	{
		[SerializeField]
		Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField]
		Texture m_Texture;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
	}
}
