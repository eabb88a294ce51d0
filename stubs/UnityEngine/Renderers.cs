// Stand-in for UnityEngine (renderers): Renderer, SpriteRenderer, MeshRenderer, MeshFilter and TextMesh keep their values and draw nothing.
namespace UnityEngine
{
	/// <summary>
	/// Renderers and TextMesh keep their values and draw nothing; the first read of material,
	/// materials or mesh swaps the shared assets for copies made by Object.Instantiate.
	/// </summary>
	public class Renderer : Component
	{
		[SerializeField] Material[] m_Materials = new Material[1];
		[SerializeField] bool m_Enabled = true;
		// Set once the renderer holds its own copies (reading .material makes them, as in Unity).
		bool ownsMaterials;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new[] { value }; ownsMaterials = false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = (Material[])value.Clone(); ownsMaterials = false; }
		}

		public Material material
		{
			get { return materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new[] { value }; ownsMaterials = true; }
		}

		public Material[] materials
		{
			get
			{
				if (!ownsMaterials)
				{
					for (int i = 0; i < m_Materials.Length; i++)
						if (m_Materials[i] != null)
							m_Materials[i] = Object.Instantiate(m_Materials[i]);
					ownsMaterials = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = (Material[])value.Clone(); ownsMaterials = true; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		public Color color { get { return m_Color; } set { m_Color = value; } }
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		// Set once the filter holds its own copy (reading .mesh makes it, as in Unity).
		bool ownsMesh;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; ownsMesh = false; } }

		public Mesh mesh
		{
			get
			{
				// With no mesh assigned, this stub returns null, unlike Unity, which creates and
				// assigns a new empty mesh.
				if (!ownsMesh && m_Mesh)
				{
					m_Mesh = Object.Instantiate(m_Mesh);
					ownsMesh = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; ownsMesh = true; }
		}
	}

	public sealed class TextMesh : Component
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Font m_Font;

		public string text { get { return m_Text; } set { m_Text = value; } }

		public Color color { get { return m_Color; } set { m_Color = value; } }

		public Font font { get { return m_Font; } set { m_Font = value; } }
	}
}
