// Stand-in for UnityEngine (physics): rays cast against the box colliders of the scene, with layer masks; Rigidbody keeps its velocity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Vector2 textureCoord { get; internal set; }
		// Boxes have no triangles: -1, as Unity gives for colliders that are not meshes.
		public int triangleIndex { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return enabled && gameObject.activeInHierarchy && Intersect(ray, maxDistance, ref hitInfo);
		}

		internal virtual bool Intersect(Ray ray, float maxDistance, ref RaycastHit hit)
		{
			return false;
		}
	}

	// A box around center of the given size in the object's space; a size of 0 along one axis makes a plane.
	public sealed class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// Slab test in the object's space; the ray parameter is the same there because the map is linear.
		internal override bool Intersect(Ray ray, float maxDistance, ref RaycastHit hit)
		{
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 origin = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 direction = toLocal.MultiplyVector(ray.direction);
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (direction[i] == 0)
				{
					if (origin[i] < min[i] || origin[i] > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > enter)
				{
					enter = t1;
					axis = i;
				}
				exit = Mathf.Min(exit, t2);
			}
			// A ray that starts inside the box does not hit it, as in Unity.
			if (axis < 0 || enter > exit || enter < 0 || enter > maxDistance)
				return false;
			Vector3 local = origin + direction * enter;
			Vector3 normal = Vector3.zero;
			normal[axis] = direction[axis] > 0 ? -1 : 1;
			int u = axis == 0 ? 2 : 0, v = axis == 1 ? 2 : 1;
			hit.point = ray.GetPoint(enter);
			hit.normal = transform.TransformDirection(normal).normalized;
			hit.distance = enter;
			hit.textureCoord = new Vector2(Fraction(local[u], min[u], max[u]), Fraction(local[v], min[v], max[v]));
			hit.triangleIndex = -1;
			hit.collider = this;
			return true;
		}

		static float Fraction(float value, float min, float max)
		{
			return max > min ? (value - min) / (max - min) : 0;
		}
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
	}

	public class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		}

		// The nearest hit along the ray.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = Hits(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layermask)
		{
			return Hits(new Ray(origin, direction), maxDistance, layermask);
		}

		// Hits on the enabled colliders of active objects in the layer mask, nearest first.
		static RaycastHit[] Hits(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (GameObject root in GameObject.roots.ToArray())
				foreach (Collider collider in root.GetComponentsInChildren<Collider>())
					if ((layerMask & (1 << collider.gameObject.layer)) != 0 && collider.Raycast(ray, out RaycastHit hit, maxDistance))
						hits.Add(hit);
			return hits.OrderBy(h => h.distance).ToArray();
		}
	}
}
