// Stand-in for UnityEngine.EventSystems (Unity UI): UIBehaviour and the EventSystem that keeps the selected object.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		GameObject selected;

		public GameObject currentSelectedGameObject { get { return selected; } }

		public void SetSelectedGameObject(GameObject selected)
		{
			this.selected = selected;
		}

		// The console player reaches widgets by path; its pointer is never over one.
		public bool IsPointerOverGameObject()
		{
			return IsPointerOverGameObject(-1);
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			// Returns false for every pointerId, the -1 default included, while Unity reports
			// whether that pointer is over a UI object.
			return false;
		}

		void OnEnable()
		{
			current = this;
		}

		void OnDisable()
		{
			if (current == this)
				current = null;
		}
	}
}
