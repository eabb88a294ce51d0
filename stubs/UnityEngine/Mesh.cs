// Stand-in for UnityEngine (meshes): Mesh keeps its vertices, attributes and submesh triangles; arrays go in and out as copies, as in Unity.
using System.Linq;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] vertexArray = new Vector3[0];
		Vector3[] normalArray = new Vector3[0];
		Vector2[] uvArray = new Vector2[0];
		Color[] colorArray = new Color[0];
		int[][] submeshes = { new int[0] };

		public Vector3[] vertices { get { return Copy(vertexArray); } set { vertexArray = Copy(value); } }

		public Vector3[] normals { get { return Copy(normalArray); } set { normalArray = Copy(value); } }

		public Vector2[] uv { get { return Copy(uvArray); } set { uvArray = Copy(value); } }

		public Color[] colors { get { return Copy(colorArray); } set { colorArray = Copy(value); } }

		public Color32[] colors32
		{
			get { return colorArray.Select(c => (Color32)c).ToArray(); }
			set { colorArray = value.Select(c => (Color)c).ToArray(); }
		}

		// All submeshes' triangles in order; setting them leaves one submesh.
		public int[] triangles
		{
			get { return submeshes.SelectMany(t => t).ToArray(); }
			set { submeshes = new[] { Copy(value) }; }
		}

		public int subMeshCount { get { return submeshes.Length; } }

		public int[] GetTriangles(int submesh)
		{
			return Copy(submeshes[submesh]);
		}

		// Each vertex gets the normalized sum of the normals of the triangles that use it.
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[vertexArray.Length];
			int[] tris = triangles;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = vertexArray[tris[i]], b = vertexArray[tris[i + 1]], c = vertexArray[tris[i + 2]];
				Vector3 n = Vector3.Cross(b - a, c - a);
				sums[tris[i]] += n;
				sums[tris[i + 1]] += n;
				sums[tris[i + 2]] += n;
			}
			normalArray = sums.Select(n => n.normalized).ToArray();
		}

		static T[] Copy<T>(T[] array)
		{
			return array == null ? new T[0] : (T[])array.Clone();
		}
	}
}
