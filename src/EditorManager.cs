/*
 * Keeps the single current editor mode and switches it for the rest of the editor through the
 * shared instance. The setter runs three steps in order: it undoes what the old mode enabled,
 * clears the area and callout selection with disableEvents raised, and then enables what the new
 * mode needs. Awake publishes the instance and caps the frame rate at 30.
 */
using UnityEngine;

public class EditorManager : PSMonoBehaviour
{
	public enum EditorMode
	{
		Path,
		BoostAreas,
		Callouts,
		Annotations,
		Strategy,
		Configure,
		Preview
	}

	static public EditorManager instance { get; private set; }

	public bool isViewer;

	static public bool disableEvents { get; private set; }

	EditorMode _editorMode;
	[FullInspector.ShowInInspector]
	public EditorMode editorMode
	{
		get
		{
			return _editorMode;
		}
		set
		{
			// Setting the same mode returns early, so the leave and enter steps never run for a
			// non-change.
			if (_editorMode == value)
				return;

			// These checks run before the assignment below, so _editorMode still holds the mode
			// being left.
			if (_editorMode == EditorMode.Path)
			{
				StrategyManager.instance.selectedWaypoint = null;
			}
			if (_editorMode == EditorMode.Annotations)
			{
				foreach(var a in StrategyManager.instance.GetAnnotations())
				{
					a.editable = false;
				}
			}
			if (_editorMode == EditorMode.Callouts || _editorMode == EditorMode.Preview)
			{
				foreach(var c in StrategyManager.instance.GetCallouts())
				{
					c.state = Callout.CalloutState.Unselectable;
				}
			}

			_editorMode = value;

			// disableEvents is true only while these two selections are cleared, so code that
			// reads it during the clearing sees true.
			disableEvents = true;
			StrategyManager.instance.selectedArea = null;
			StrategyManager.instance.selectedCallout = null;
			disableEvents = false;

			if (_editorMode == EditorMode.Annotations)
			{
				foreach(var a in StrategyManager.instance.GetAnnotations())
				{
					a.editable = true;
				}
			}
			if (_editorMode == EditorMode.Callouts)
			{
				foreach(var c in StrategyManager.instance.GetCallouts())
				{
					c.state = Callout.CalloutState.Editable;
				}
			}
			// Preview makes callouts Selectable rather than Editable; leaving Preview or Callouts
			// resets them to Unselectable.
			if (_editorMode == EditorMode.Preview)
			{
				foreach(var c in StrategyManager.instance.GetCallouts())
				{
					c.state = Callout.CalloutState.Selectable;
				}
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();

		// Whichever instance runs Awake last is the one reachable through instance.
		instance = this;

		Application.targetFrameRate = 30;
	}
}
