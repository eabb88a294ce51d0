// Stand-in for UnityEngine (navigation): the walkable surface is the enabled colliders on the Map layer, all of it storey 0 (area bit 1 << 3); paths are straight.
namespace UnityEngine
{
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public float distance { get; set; }
		public int mask { get; set; }
	}

	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2
	}

	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;
		const int mapLayer = 8;
		const int storeyArea = 1 << 3;

		// The point of the ground straight below or above the source that is nearest to it, within maxDistance.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit();
			if ((areaMask & storeyArea) == 0)
				return false;
			bool found = false;
			foreach (RaycastHit ground in Physics.RaycastAll(sourcePosition + Vector3.up * maxDistance, Vector3.down, 2 * maxDistance, 1 << mapLayer))
			{
				float distance = Mathf.Abs(ground.point.y - sourcePosition.y);
				if (distance <= maxDistance && (!found || distance < hit.distance))
				{
					hit = new NavMeshHit { position = ground.point, distance = distance, mask = storeyArea };
					found = true;
				}
			}
			return found;
		}

		// A straight, complete path from the source to the target.
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}
}
