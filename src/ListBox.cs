using UnityEngine;

public class ListBox : PSMonoBehaviour {

	public Transform scrollable;
	
	public Transform template;

	public Transform trailer; //this is the last element of scrollable. Each listbox should have a varying height trailer to make the list item invisible

	public Transform CreateTemplateChild()
	{
		return AddChild(Instantiate(template));
	}

	public Transform AddChild(Transform newChild)
	{
		// The world position is kept on reparenting, which changes the local scale, so the scale
		// is reset.
		newChild.transform.SetParent(scrollable, true); 
		newChild.transform.localScale = Vector3.one;
		// Clones of an inactive template or trailer start inactive.
		newChild.gameObject.SetActive(true);
		return newChild;
	}

	public Transform CreateTrailer() {
		return AddChild(Instantiate(trailer));
	}

	public void ClearChildren()
	{
		GameObject child;
		for (int i = 0; i < scrollable.childCount; i++)
		{
			child = scrollable.GetChild(i).gameObject;
			// Only active children go, so an inactive template under scrollable survives. Destroy
			// runs at the end of the frame, so childCount stays the same during the loop.
			if (child.activeSelf)
				Destroy(child);
		}
	}
}
