/*
 * A map note marker that carries bindable text and link strings. Start picks an interaction state
 * from the current UI mode, and that state switches the collider and the tap and pan gestures on
 * or off. Each frame the marker is rescaled against camera zoom and the map's gizmo scale. Panning
 * moves it onto the nav mesh, which can also change its storey, and it is only shown while that
 * storey is current. Tapping selects it in StrategyManager and opens the note UI that fits the
 * mode.
 */
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using TouchScript;
using FullInspector;

[PSSerializable(PSSerializationMode.OptIn)]
public class Callout : MapItem
{
	public enum CalloutState 
	{
		Unselectable,
		Selectable,
		Editable,
	}

	[Bindable] [PSSerialize] public string text;
	[Bindable] [PSSerialize] public string link;

	private const float normalSize = 1f;
	private const float minSizeCameraFactor = 3f;
	
	private TapGesture leftTap;
	private SimplePanGesture leftPan;

	private Collider collider;
	
	/// <summary>
	/// Write-only. Unselectable turns off the collider so raycasts and gestures cannot reach the
	/// marker, Selectable allows tapping only, and Editable allows tapping and dragging. Its setter
	/// uses the components fetched in Awake, so it can only be assigned after Awake has run.
	/// </summary>
	public CalloutState state
	{
		set 
		{
			collider.enabled = (value != CalloutState.Unselectable);
			leftTap.enabled = (value == CalloutState.Selectable || value == CalloutState.Editable);
			leftPan.enabled = (value == CalloutState.Editable);
		}
	}
	
	protected override void Awake()
	{
		base.Awake ();
		
		leftTap = GetComponent<TapGesture>();
		leftPan = GetComponent<SimplePanGesture>();
		
		GetComponent<SpriteRenderer>().color = StrategyManager.instance.calloutColor.normal;
		
		leftTap.Tapped += OnLeftTapped;
		leftPan.Panned += OnLeftPanned;

		collider = GetComponent<Collider>();
	}
	
	void Start()
	{
		if (UIMasterController.instance.isBuilderNote)
		{
			state = CalloutState.Editable;
		}
		else if (UIMasterController.instance.isEditorViewer)
		{
			state = CalloutState.Selectable;
		}
		else
		{
			state = CalloutState.Unselectable;
		}
	}
	
	/// <summary>
	/// Below zoom 3 the marker grows in inverse proportion to zoom. At zoom 1.5 the scale is 1 × 3
	/// / 1.5 = 2, then times gizmoScale. At zoom 3 or above the scale is just gizmoScale, or 1 when
	/// no map is loaded.
	/// </summary>
	void Update()
	{
		float scale = normalSize;
		
		float zoom = CameraControl.instance.zoom;
		if (zoom < minSizeCameraFactor) {
			scale *= minSizeCameraFactor / CameraControl.instance.zoom;
			if (MapManager.instance.currentMap != null) {
				scale *= MapManager.instance.currentMap.gizmoScale;
			}
		} else if (MapManager.instance.currentMap != null) {
			scale *= MapManager.instance.currentMap.gizmoScale;
		}
		
		transform.localScale = new Vector3 (scale, scale, 1);

	}
	
	public override void UpdateVisibility (int currentStorey)
	{
		gameObject.SetActive (currentStorey == storey);
	}

	#region left
	/// <summary>
	/// The ray is cast from the mouse position, up to 1000 units, against the Map layer only. The
	/// hover marker copies the callout's position even when the snap fails, in which case that
	/// position has not changed.
	/// </summary>
	private void OnLeftPanned(object sender, System.EventArgs e)
	{
		StrategyManager.instance.selectedCallout = this;
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000f, Layers.Map.layerMask)) {

			Snap(hit.point);
			
			EditorInput.instance.waypointHover.position = transform.position;
		}
	}
	
	/// <summary>
	/// Position and storey change together and only when the nav-mesh snap succeeds, so a failed
	/// snap leaves the callout where it was.
	/// </summary>
	internal void Snap(Vector3 target)
	{
		Vector3 snapResult;
		int storeyResult;


		if (Waypoint.SnapPositionToNavMesh (target, true, out snapResult, out storeyResult, StrategyManager.instance.noteGap)) {
			transform.position = snapResult;
			storey = storeyResult;
		}
	}
	
	/// <summary>
	/// Viewer mode opens a floater at the mouse and builder-note mode opens the note dialog. Any
	/// other mode leaves the selection unchanged.
	/// </summary>
	private void OnLeftTapped(object sender, System.EventArgs e)
	{
		if (UIMasterController.instance.isEditorViewer)
		{
			StrategyManager.instance.selectedCallout = this;
			UIFloaterController.instance.ShowNote_atMousePosition();
		}
		else if (UIMasterController.instance.isBuilderNote)
		{
			StrategyManager.instance.selectedCallout = this;
			UIDialogController.instance.ShowNote(false);
		}
	}	
	#endregion
}
