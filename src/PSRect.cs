/*
 * Lets a rectangle on the ground plane be selected, rotated, moved and resized with touch
 * gestures. A pan on the left gesture starts in MiddlePanStarted, which raycasts the touch start
 * point to find where on the collider's texture it landed. Near an edge it sets a resize mode;
 * otherwise it sets a move mode. MiddlePanned then applies each pan delta in the rectangle's
 * yaw-only local frame. The right pan spins the rectangle about Y. Every handler raises onSelected
 * or onTransformed so listeners can react.
 */
using TouchScript.Gestures.Simple;
using UnityEngine;
using System;
using System.Collections;

public class PSRect : PSMonoBehaviour {
	/// <summary>
	/// Texture-coordinate margin that marks the low edges; the high edges use 0.9 directly.
	/// </summary>
	const float threshold = 0.1f;

	public SimplePanGesture leftPan;
	public SimplePanGesture rightPan;
	new Collider collider;

	[SerializeField]
	public Vector2 rectSize = new Vector2(3,3);

	/// <summary>
	/// Set in MiddlePanStarted and read by MiddlePanned: sizeFactor gives the sign of growth per
	/// axis, and moveFactor gives how much of the delta moves the position.
	/// </summary>
	Vector3 sizeFactor;
	Vector3 moveFactor;
	bool resize = false;

	public event Action onSelected;
	public event Action onTransformed;

	/// <summary>
	/// Reads false when there is no collider; turning it off goes through the FixColliders
	/// coroutine instead of disabling the collider at once.
	/// </summary>
	public bool editable {
		get {
			if(collider == null) {
				return false;
			}
			return this.collider.enabled;
		}
		set {
			if(collider == null) {
				return;
			}
			if(value) {
				collider.enabled = value;
			} else {
				StartCoroutine( FixColliders() );
			}
		}
	}

    /// <summary>
    /// Yaw-only rotations, so pan deltas are mapped into the rectangle's local X/Z frame, ignoring
    /// any pitch or roll.
    /// </summary>
    private Quaternion inverseRotation
    {
            get
            {
                return Quaternion.Euler(0, -transform.localRotation.eulerAngles.y,0);
            }
    }
    private Quaternion rotation
    {
            get
            {
    		        return Quaternion.Euler(0, transform.localRotation.eulerAngles.y, 0);
            }
    }
	
	/// <summary>
	/// Handlers are wired before the collider is fetched; editable = false then starts the disable
	/// coroutine.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		leftPan.PanStarted += MiddlePanStarted;
		leftPan.Panned += MiddlePanned;
		rightPan.Panned += RightPan_Panned;
		GetComponent<TouchScript.Gestures.TapGesture>().Tapped += PSRect_Tapped;
		collider = GetComponent<Collider>();
		editable = false;
	}

	/// <summary>
	/// Waits a frame, enables the collider, waits another frame, then leaves it disabled.
	/// </summary>
	IEnumerator FixColliders() {
		yield return null;
		collider.enabled = true;
		yield return null;
		collider.enabled = false;
	}

	void RightPan_Panned (object sender, EventArgs e)
	{
		if(onSelected != null) {
			onSelected();
		}
		SimplePanGesture gesture = sender as SimplePanGesture;
		// Horizontal drag across the whole normalized screen width is one full turn, so a drag of
		// 0.25 adds 90 degrees.
		Vector2 dragVector = gesture.NormalizedScreenPosition - gesture.PreviousNormalizedScreenPosition;
		float angle = this.transform.localRotation.eulerAngles.y;
		angle += dragVector.x * 360f;
		this.transform.localRotation = Quaternion.Euler(0,angle,0);
		if(onTransformed != null) {
			onTransformed();
		}
	}

	void PSRect_Tapped (object sender, System.EventArgs e)
	{
		if(onSelected != null) {
			onSelected();
		}
	}

	void MiddlePanStarted (object sender, System.EventArgs e)
	{
		SimplePanGesture gesture = sender as SimplePanGesture;
		// The center minus this frame's delta is taken as where the pan began, projected back to
		// screen space for the raycast.
		Vector3 screenPosition = Camera.main.WorldToScreenPoint(gesture.WorldTransformCenter - gesture.WorldDeltaPosition);
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		RaycastHit info;
		Vector3 hitTextureCoord = Vector3.zero;
		// On a miss the texture coordinate stays (0,0), which is below threshold on both axes, so
		// it falls into corner resize.
		if(collider.Raycast(ray, out info, 1000f)) {
			hitTextureCoord.x = info.textureCoord.x;
			hitTextureCoord.z = info.textureCoord.y;
		}
		this.resize = false;
		sizeFactor = Vector3.zero;
		moveFactor = Vector3.zero;
		// Example: a hit at (0.95, 0.5) sets sizeFactor.x = 1 and moveFactor.x = 0.5, so only the
		// X edge is resized. A hit in the middle sets nothing, and the pan becomes a full move.
		if(hitTextureCoord.x < threshold) {
			sizeFactor.x = -1f;
			moveFactor.x = 0.5f;
			resize = true;
		}
		if(hitTextureCoord.x > 0.9f) {
			sizeFactor.x = 1f;
			moveFactor.x = 0.5f;
			resize = true;
		}
		if(hitTextureCoord.z < threshold) {
			sizeFactor.z = -1f;
			moveFactor.z = 0.5f;
			resize = true;
		}
		if(hitTextureCoord.z > 0.9f) {
			sizeFactor.z = 1f;
			moveFactor.z = 0.5f;
			resize = true;
		}
		if(!resize) { 
			moveFactor = new Vector3(1,0,1);
		}
		if(onSelected != null) {
			onSelected();
		}
	}
	
	void MiddlePanned (object sender, System.EventArgs e)
	{
		SimplePanGesture gesture = sender as SimplePanGesture;
		// The world delta rotated into the rectangle's frame, used for resizing. A local X delta
		// of 0.4 on the right edge moves the position by 0.2 and grows rectSize.x by 0.4.
		Vector3 localPos = inverseRotation * gesture.WorldDeltaPosition;
		if(resize) {
			this.transform.position += rotation * Vector3.Scale(localPos, moveFactor);
		} else {
			// A move applies the world delta directly; moveFactor (1,0,1) drops the Y component.
			this.transform.position += Vector3.Scale(gesture.WorldDeltaPosition, moveFactor);
		}
		Vector3 newSizeFactor = Vector3.Scale(localPos, sizeFactor);
		// rectSize.y holds the local Z extent; both sides are clamped to a minimum of 3.
		rectSize += new Vector2(newSizeFactor.x, newSizeFactor.z);
		if(rectSize.x < 3f) {
			rectSize.x = 3f;
		}
		if(rectSize.y < 3f) {
			rectSize.y = 3f;
		}
		if(onTransformed != null) {
			onTransformed();
		}
	}
}
