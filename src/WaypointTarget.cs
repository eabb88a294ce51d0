/*
 * A base waypoint action with a draggable target marker and an arrow stretched from the waypoint
 * to that target. Subclasses may supply a different marker through GetTargetIcon. OnCreated
 * instantiates both sprites under the waypoint and subscribes panning on the marker. OnUpdate
 * places the marker at target and re-aims and stretches the arrow on every frame. OnDestroyed
 * unsubscribes and destroys both sprites.
 */
using System;
using TouchScript.Gestures.Simple;
using UnityEngine;
using System.Collections;

public abstract class WaypointTarget : WaypointAction
{
    private SpriteRenderer arrowSprite;
    private SpriteRenderer targetSprite;
    public Vector3 target = new Vector3();

    protected WaypointTarget() : base() { }

    protected virtual SpriteRenderer GetTargetIcon() {
        return WaypointManager.instance.targetPrefab;
    }

    protected override void OnCreated()
    {
        arrowSprite = GameObject.Instantiate(WaypointManager.instance.arrowPrefab);
        targetSprite = GameObject.Instantiate(GetTargetIcon());
        arrowSprite.transform.SetParent(waypoint.transform);
        this.targetSprite.transform.SetParent(waypoint.transform);

        // The first colouring waits 0.5 s. After that, colours follow pathsChanged.
        WaypointManager.instance.StartCoroutine(SetColorsDelayed());
        targetSprite.transform.rotation = Quaternion.Euler(90, 0, 0);
        targetSprite.transform.localScale = Vector3.one;

        targetSprite.GetComponent<SimplePanGesture>().Panned += Target_Panned;

        StrategyManager.instance.pathsChanged += SetColors;
    }

    void SetColors() {
        arrowSprite.color = waypoint.parent.playerColor;
        targetSprite.color = waypoint.parent.playerColor;
    }
    IEnumerator SetColorsDelayed()
    {
        yield return new WaitForSeconds(0.5f);
        SetColors();
    }

    protected void Target_Panned(object sender, EventArgs e)
    {
        if (EditorWaypointInput.isInSpecialMode) {
            // do not allow dragging of waypoints in special mode
            return;
        }
		
        if (UIMasterController.instance.isEditorBuilder)
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, 1000f, Layers.Map.layerMask))
            {
                // The target is lifted 0.3 above the map hit point.
                target = hit.point + Vector3.up * 0.3f;
            }
        }
    }

    public override void OnUpdate()
    {
        this.targetSprite.transform.position = target;

        Vector3 diff = this.target - this.waypoint.transform.position;

        arrowSprite.transform.position = waypoint.transform.position;
        // The arrow looks along the waypoint-to-target direction and is then tipped 90° about X to
        // lie flat.
        arrowSprite.transform.rotation = 
            Quaternion.LookRotation(diff, Vector3.up) *
            Quaternion.Euler(90, 0, 0);
        
        // The Y scale is the distance to the target divided by the waypoint's own Y scale, which
        // Waypoint.Update sets from the zoom.
        arrowSprite.transform.localScale = new Vector3(3, diff.magnitude, 1)
                .Scaled(1, 1.0f / waypoint.transform.localScale.y, 1f);
    }

    public override void OnDestroyed()
    {
        base.OnDestroyed();

        // Both handlers are detached before the sprites are destroyed.
        targetSprite.GetComponent<SimplePanGesture>().Panned -= Target_Panned;

        StrategyManager.instance.pathsChanged -= SetColors;

        GameObject.Destroy(arrowSprite.gameObject);
        GameObject.Destroy(targetSprite.gameObject);
    }
}
