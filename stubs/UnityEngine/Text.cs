// Stand-in for UnityEngine (text): TextGenerator lays text out as one plain quad a character; GUI.Label draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
	}

	public struct TextGenerationSettings
	{
		public Font font;
		public Color color;
		public int fontSize;
		public float scaleFactor;
		public Vector2 generationExtents;
	}

	public sealed class TextGenerator
	{
		readonly List<UIVertex> vertices = new List<UIVertex>();

		public int vertexCount { get { return vertices.Count; } }

		public IList<UIVertex> verts { get { return vertices; } }

		public void Invalidate()
		{
			vertices.Clear();
		}

		// Characters are fontSize high and half as wide, each line centred on the origin, lines going down.
		public bool Populate(string str, TextGenerationSettings settings)
		{
			vertices.Clear();
			// The font and generationExtents of the settings are ignored, so there are no glyph
			// metrics, wrapping or clipping; Unity measures glyphs from the font and fits them to
			// the extents.
			float height = settings.fontSize * settings.scaleFactor, width = height * 0.5f;
			string[] lines = (str ?? "").Split('\n');
			for (int l = 0; l < lines.Length; l++)
			{
				float top = (lines.Length * 0.5f - l) * height;
				float left = -lines[l].Length * width * 0.5f;
				for (int c = 0; c < lines[l].Length; c++)
				{
					if (char.IsWhiteSpace(lines[l][c]))
						continue;
					float x = left + c * width;
					Add(new Vector3(x, top), new Vector2(0, 1), settings.color);
					Add(new Vector3(x + width, top), new Vector2(1, 1), settings.color);
					Add(new Vector3(x + width, top - height), new Vector2(1, 0), settings.color);
					Add(new Vector3(x, top - height), new Vector2(0, 0), settings.color);
				}
			}
			return true;
		}

		void Add(Vector3 position, Vector2 uv, Color color)
		{
			vertices.Add(new UIVertex { position = position, normal = Vector3.back, color = color, uv0 = uv });
		}
	}

	public class GUI
	{
		public static void Label(Rect position, string text)
		{
		}
	}
}
