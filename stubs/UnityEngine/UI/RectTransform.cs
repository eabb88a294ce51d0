// Stand-in for UnityEngine (Unity UI layout): RectTransform, RectTransformUtility and CanvasGroup.
namespace UnityEngine
{
	// Anchors and pivot at the centre of the parent: the anchored position is the local position.
	public sealed class RectTransform : Transform
	{
		[SerializeField]
		Vector2 m_SizeDelta;

		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
	}

	public sealed class RectTransformUtility
	{
		// Screen-space overlay canvas (cam null): the world space of the UI is the screen.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			localPoint = new Vector2(local.x, local.y);
			return true;
		}
	}

	public sealed class CanvasGroup : Component
	{
		[SerializeField]
		float m_Alpha = 1f;

		public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
	}
}
