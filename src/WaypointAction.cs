using System;
using System.ComponentModel;
using TouchScript.Gestures.Simple;
using UnityEngine;

/// <summary>
/// An action the player does at a waypoint
/// </summary>
[Serializable]
public abstract class WaypointAction : INotifyPropertyChanged {
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// The gesture belongs to the icon in the scene, so it is left out of serialization and hooked
	/// again through OnIconGenerated.
	/// </summary>
	[NonSerialized]
	private SimplePanGesture iconPan;

	protected WaypointAction() {
	}

	/// <summary>
	/// The waypoint that holds the action
	/// </summary>
	public Waypoint waypoint {
		get;
		private set;
	}

	/// <summary>
	/// The action's icon is being dragged
	/// </summary>
	protected bool isDragging {
		get;
		private set;
	}

	public abstract string displayName { get; }

	/// <summary>
	/// Creates the action's timeline event
	/// </summary>
	public abstract TimeLineEventBase GenerateEvent(Waypoint waypoint, PlayerPreview player);

	public virtual bool IsValidAtWaypoint(Waypoint waypoint, out string message) {
		message = null;
		return true;
	}

	public virtual bool CanBePlaced(Waypoint waypoint) {
		return true;
	}

	/// <summary>
	/// The action was added to the waypoint or restored with it
	/// </summary>
	public void OnCreated(Waypoint waypoint) {
		this.waypoint = waypoint;
		OnCreated();
	}

	protected virtual void OnCreated() {
	}

	/// <summary>
	/// Overrides should call this base so the handlers on the icon's gesture are removed.
	/// </summary>
	public virtual void OnDestroyed() {
		UnhookIcon();
	}

	/// <summary>
	/// Called every frame by the waypoint
	/// </summary>
	public virtual void OnUpdate() {
	}

	/// <summary>
	/// The waypoint made a new icon for the action; a pan on it drags the action
	/// </summary>
	public virtual void OnIconGenerated(Transform icon) {
		// A regenerated icon replaces the old one, so handlers on the previous gesture are removed
		// first and isDragging restarts at false.
		UnhookIcon();
		iconPan = icon.GetComponent<SimplePanGesture>();
		iconPan.PanStarted += IconPanStarted;
		iconPan.Panned += IconPanned;
		iconPan.PanCompleted += IconPanCompleted;
	}

	/// <summary>
	/// Drag of the icon, in screen fractions
	/// </summary>
	protected virtual void OnDrag(Vector2 normalizedDelta) {
	}

	private void UnhookIcon() {
		if(iconPan != null) {
			iconPan.PanStarted -= IconPanStarted;
			iconPan.Panned -= IconPanned;
			iconPan.PanCompleted -= IconPanCompleted;
			iconPan = null;
		}
		// Cleared even when no gesture was hooked, so a drag cut off by losing the icon does not
		// stay active.
		isDragging = false;
	}

	private void IconPanStarted(object sender, EventArgs e) {
		isDragging = true;
	}

	private void IconPanned(object sender, EventArgs e) {
		// The difference between the last two pan positions gives the movement since the previous
		// pan event, not since the drag began.
		OnDrag( iconPan.NormalizedScreenPosition - iconPan.PreviousNormalizedScreenPosition );
	}

	private void IconPanCompleted(object sender, EventArgs e) {
		isDragging = false;
	}
}
