/*
 * A base waypoint action that shows a view-cone sprite at its waypoint, which the user rotates by
 * panning on the cone. OnCreated instantiates the cone, parents it to the waypoint and subscribes
 * the pan and pathsChanged handlers. OnUpdate positions, orients and scales the cone on every
 * frame. OnDestroyed removes both subscriptions and destroys the sprite.
 */
using System;
using TouchScript.Gestures.Simple;
using UnityEngine;
using System.Collections;

public abstract class WaypointRotation : WaypointAction
{
    const float arrowLength = 3f;
    private SpriteRenderer arrowSprite;
    private SpriteRenderer arrowSpriteLoS;
    public float angle = 0;

    protected WaypointRotation() : base() { }

    protected override void OnCreated()
    {
        arrowSprite = GameObject.Instantiate(WaypointManager.instance.viewConePrefab);
        // The first child of the cone is a second renderer, and it is coloured together with the
        // cone.
        arrowSpriteLoS = arrowSprite.transform.GetChild(0).GetComponent<SpriteRenderer>();
        arrowSprite.transform.SetParent(waypoint.transform);

        // The first colouring waits 0.5 s. After that, colours follow pathsChanged.
        WaypointManager.instance.StartCoroutine(SetColorsDelayed());
        arrowSprite.GetComponent<SimplePanGesture>().Panned += Target_Panned;

        StrategyManager.instance.pathsChanged += SetColors;
    }

    void SetColors()
    {
        arrowSprite.color = waypoint.parent.playerColor;
        arrowSpriteLoS.color = waypoint.parent.playerColor;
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
                Vector3 diff = hit.point - waypoint.transform.position;
                // Converts the direction from the waypoint to the pointer into a yaw about Y,
                // measured clockwise from +Z. For example, pointing along +X gives 90 - 0 = 90°,
                // and pointing along +Z gives 0°.
                angle = 90 - Mathf.Atan2(diff.z, diff.x) * Mathf.Rad2Deg;

            }
        }
    }
    
    public override void OnUpdate()
    {
        arrowSprite.transform.position = waypoint.transform.position;
        // The 90° X rotation lays the sprite flat, and the yaw then turns it to the stored angle.
        arrowSprite.transform.rotation =
            Quaternion.Euler(0, angle, 0) *
            Quaternion.Euler(90, 0, 0);


        const float zoomInIfLessThan = 0.1f;
        const float baseSize = 3f;
        const float sizeReduction = 2f;

        float scale;
        // Below zoom 0.1 the cone grows as 0.3 / zoom; for example, zoom 0.05 gives 6. At any
        // other zoom it uses a fixed 2. Both are multiplied by the map's gizmoScale.
        if (CameraControl.instance.zoom < zoomInIfLessThan)
        {
            scale = baseSize * zoomInIfLessThan / CameraControl.instance.zoom;
            if (MapManager.instance.currentMap != null)
                scale *= MapManager.instance.currentMap.gizmoScale;
        }
        else
        {
            scale = sizeReduction;
            if (MapManager.instance.currentMap != null)
                scale *= MapManager.instance.currentMap.gizmoScale;
        }
        this.arrowSprite.transform.localScale = new Vector3(scale, scale, 1);
    }

    public override void OnDestroyed()
    {
        base.OnDestroyed();

        arrowSprite.GetComponent<SimplePanGesture>().Panned -= Target_Panned;
        GameObject.Destroy(arrowSprite.gameObject);

        StrategyManager.instance.pathsChanged -= SetColors;
    }
}
