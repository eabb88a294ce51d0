// Stand-in for Vectrosity: VectorLine keeps its points, colours, material and texture; drawing only marks it drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType
	{
		Continuous,
		Discrete,
		Points
	}

	public enum Joins
	{
		Fill,
		Weld,
		None
	}

	public class VectorLine
	{
		public string name;
		public List<Vector3> points3;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public List<Color32> lineColors = new List<Color32>();
		public Material material;
		public Texture texture;
		public float textureScale;
		public bool drawn;

		public VectorLine(string name, List<Vector3> points, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			points3 = points;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
		}

		// One colour for the whole line, as Vectrosity sets every segment.
		public Color color
		{
			get { return lineColors.Count > 0 ? (Color)lineColors[0] : Color.white; }
			set { lineColors = new List<Color32> { value }; }
		}

		public void SetColors(List<Color32> lineColors)
		{
			this.lineColors = new List<Color32>(lineColors);
		}

		public void Draw3D()
		{
			drawn = true;
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line != null)
				line.drawn = false;
			line = null;
		}
	}
}
