/*
 * Runs the editor camera in two modes: a top-down view, either perspective or orthographic, and a
 * free perspective view. In top-down, pan and zoom keep the view inside the current map's bounds.
 * In free view, the mouse rotates the camera and keys move it. Gestures on this object, and
 * gestures added to the map model after each map load, feed the same pan and zoom handlers. Zoom
 * runs from 1 to maxZoom: in orthographic mode it resizes the projection, and in perspective mode
 * it changes the camera height. SetOrtho switches modes by blending between the two stored
 * projection matrices. State reads and writes these settings through the static instance.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using FullInspector;
using FullSerializer;

public class CameraControl : PSMonoBehaviour
{
    /// <summary>
    /// Also used in Update as the free-view movement speed in units per second.
    /// </summary>
    const float maxZoom = 10f;
    Camera editCamera;
    Vector3 defaultPosition;
    public TapGesture leftTap;
    public TapGesture rightTap;
    public TapGesture doubleTap;
    public SimplePanGesture leftPan;
    public SimplePanGesture rightPan;

    public float fov = 60;
    public float near = 0.3f;
    public float far = 1000;
    Matrix4x4 ortho, perspective;
    /// <summary>
    /// Full view height at zoom 1; ValidateTransform recomputes it from the map bounds.
    /// </summary>
    float baseOrthoSize = 60;
    float cameraAspect;
    MatrixBlender blender;
    float perspectiveX, perspectiveY;
    /// <summary>
    /// Last seen screen size, compared in Update to catch resizes.
    /// </summary>
    int prevScreenX, prevScreenY;
    bool alreadyInitialized;

    /// <summary>
    /// Holds handlers that run after map gestures are created.
    /// </summary>
    event Action _onMapGesturesInitialized;
    public event Action onMapGesturesInitialized
    {
        add
        {
            _onMapGesturesInitialized += value;
            // Once the map gestures exist, a late subscriber is invoked at once so it does not
            // miss them.
            if (alreadyInitialized)
                value();
        }
        remove
        {
            _onMapGesturesInitialized -= value;
        }
    }

    public static CameraControl instance { get; private set; }

    internal float zoom { get; private set; }
    internal TapGesture mapLeftTap { get; private set; }
    internal TapGesture mapRightTap { get; private set; }
    internal TapGesture mapDoubleTap { get; private set; }
    internal SimplePanGesture mapLeftPan { get; private set; }
    internal SimplePanGesture mapRightPan { get; private set; }
    internal bool topDownOn { get; private set; }
    internal bool orthoOn { get; private set; }

    Vector3 cameraPosition
    {
        get
        {
            return editCamera.transform.position;
        }
        set
        {
            editCamera.transform.position = value;
        }
    }

    /// <summary>
    /// Both matrices are kept so SetOrtho can blend from one to the other.
    /// </summary>
    void CreateMatrices()
    {
        RecalculatePerspective();
        RecalculateOrtho();
    }

    void RecalculateOrtho()
    {
        // Half the view height: base 60 at zoom 2 gives 15, and with aspect 16/9 the half width is
        // about 26.7.
        float size = baseOrthoSize / zoom * 0.5f;
        ortho = Matrix4x4.Ortho(-size * cameraAspect, size * cameraAspect, -size, size, near, far);
    }

    void RecalculatePerspective()
    {
        perspective = Matrix4x4.Perspective(fov, cameraAspect, near, far);
    }

    protected override void Awake()
    {
        base.Awake();

        // Set here so State and other classes can reach the camera before Start.
        instance = this;

        editCamera = GetComponentInChildren<Camera>();

        blender = editCamera.GetComponent<MatrixBlender>();

        cameraAspect = (float) Screen.width / (float) Screen.height;

        prevScreenX = Screen.width;
        prevScreenY = Screen.height;
    }

    /// <summary>
    /// Zooms fully out with the bottom-left screen corner as anchor, then makes paths redraw for
    /// the new scale.
    /// </summary>
    internal void ScaleToFit()
    {
        SetZoom(1, Vector2.zero);
        foreach (var path in StrategyManager.instance.GetAllPaths(false))
            path.isPathRenderDirty = true;
    }

    /// <summary>
    /// Only runs in top-down with a loaded map. It sizes baseOrthoSize so the bounds fit the screen
    /// and clamps the camera centre so the view stays inside them. Bounds position x and z give the
    /// centre, and sizeDelta gives the extent on x and z.
    /// </summary>
    void ValidateTransform()
    {
        if (topDownOn && MapManager.instance.currentMap != null)
        {
            RectTransform boundsRT = MapManager.instance.currentMap.bounds;
            Vector2 mapCenter = new Vector2(boundsRT.position.x, boundsRT.position.z);

            // Margin weight: 1 at zoom 1, 0.5 at zoom 1.5, and 0 from zoom 2 upward. Bounds
            // therefore grow by up to 35% when zoomed out.
            float zoomFactor = 1f - Mathf.Clamp01(zoom - 1);
            Vector2 boundsSize = boundsRT.sizeDelta * (1f + 0.35f * zoomFactor);

            float boundsRatio = boundsSize.x / boundsSize.y;
            // Wider bounds than screen means width decides: 100x50 bounds (ratio 2) on a 1.78
            // screen gives baseOrthoSize 100/1.78 ≈ 56.2.
            bool horizontalFit = boundsRatio > cameraAspect;

            if (horizontalFit)
            {
                baseOrthoSize = boundsSize.x / cameraAspect;
            }
            else
            {
                baseOrthoSize = boundsSize.y;
            }

            // Visible area scaled by the margin weight. From zoom 2 it is zero, so the camera
            // centre may reach the bounds edge.
            Vector2 camSize = new Vector2(baseOrthoSize / zoom * cameraAspect, baseOrthoSize / zoom) * zoomFactor;

            Vector2 halfBounds = (boundsSize - camSize) * 0.5f;

            Vector2 camPos = new Vector2(editCamera.transform.position.x, editCamera.transform.position.z);
            camPos -= mapCenter;

            // When the view is wider than the bounds, the camera is centred on the map on that
            // axis.
            if (boundsSize.x < camSize.x)
            {
                camPos.x = 0;
            }
            else
            {
                if (camPos.x > halfBounds.x)
                    camPos.x = halfBounds.x;

                if (camPos.x < -halfBounds.x)
                    camPos.x = -halfBounds.x;
            }

            if (boundsSize.y < camSize.y)
            {
                camPos.y = 0;
            }
            else
            {
                if (camPos.y > halfBounds.y)
                    camPos.y = halfBounds.y;

                if (camPos.y < -halfBounds.y)
                    camPos.y = -halfBounds.y;
            }

            camPos += mapCenter;

            editCamera.transform.position = new Vector3(camPos.x, editCamera.transform.position.y, camPos.y);
        }
    }

    void Start()
    {
        leftPan.PanStarted += LeftPan_OnPanStarted;
        leftPan.Panned += LeftPan_OnPanned;

        rightPan.PanStarted += RightPan_PanStarted;
        rightPan.Panned += RightPan_Panned;

        GetComponent<SimpleScaleGesture>().Scaled += OnScaled;
        GetComponent<SimpleScaleGesture>().ScaleCompleted += ScaleCompleted;

        defaultPosition = editCamera.transform.position;
        // orthographicSize 30 gives zoom 2.
        zoom = 60 / editCamera.orthographicSize;
        CreateMatrices();

        // orthoOn is still false here, so the perspective matrix is the one applied. Top-down then
        // becomes the starting mode.
        if (orthoOn)
        {
            editCamera.orthographic = true;
            editCamera.projectionMatrix = ortho;
        }
        else
        {
            editCamera.orthographic = false;
            editCamera.projectionMatrix = perspective;
        }

        orthoOn = false;
        topDownOn = true;

        MapManager.instance.mapLoaded += MapManager_mapLoaded;
        MapManager.instance.mapWillUnload += MapManager_mapWillUnload;
    }

    void OnScaled(object sender, EventArgs e)
    {
        SimpleScaleGesture gesture = (SimpleScaleGesture)sender;

        // Multiplies zoom by the gesture's scale step, anchored at the gesture position.
        SetZoom(zoom * gesture.LocalDeltaScale, gesture.ScreenPosition);
    }

    void ScaleCompleted(object sender, EventArgs e)
    {
        foreach (var path in StrategyManager.instance.GetAllPaths(false))
            path.isPathRenderDirty = true;
    }



    /// <summary>
    /// Gestures are added to Map/Model so that pans, taps and pinches on the model reach the same
    /// handlers. Button 1 makes the right-hand gestures respond to the right mouse button.
    /// </summary>
    void MapManager_mapLoaded(bool newMap)
    {
        GameObject modelObject = GameObject.Find("Map/Model");

        if (modelObject == null)
        {
            Debug.LogError("Could not find Map/Model");
            return;
        }

        mapLeftPan = modelObject.AddComponent<SimplePanGesture>();
        mapLeftPan.PanStarted += LeftPan_OnPanStarted;
        mapLeftPan.Panned += LeftPan_OnPanned;

        mapRightPan = modelObject.AddComponent<SimplePanGesture>();
        mapRightPan.Button = 1;
        mapRightPan.PanStarted += RightPan_PanStarted;
        mapRightPan.Panned += RightPan_Panned;

        mapLeftTap = modelObject.AddComponent<TapGesture>();
        mapRightTap = modelObject.AddComponent<TapGesture>();
        mapRightTap.Button = 1;

        mapDoubleTap = modelObject.AddComponent<TapGesture>();
        mapDoubleTap.NumberOfTapsRequired = 2;
        // The double tap is made friendly with the single left tap so both gestures can be
        // recognised.
        mapDoubleTap.AddFriendlyGesture(mapLeftTap);
        mapDoubleTap.DistanceLimit = 0.5f;
        mapDoubleTap.TimeLimit = 0.5f;

        var mapSimpleScale = modelObject.AddComponent<SimpleScaleGesture>();
        mapSimpleScale.Scaled += OnScaled;
        mapSimpleScale.ScaleCompleted += ScaleCompleted;

        if (_onMapGesturesInitialized != null)
            _onMapGesturesInitialized();

        alreadyInitialized = true;

        // A new map fits to the screen. A reloaded map keeps the current zoom and reapplies the
        // current mode's projection and rotation.
        if (newMap)
        {
            ScaleToFit();
        }
        else
        {
            if (topDownOn)
                ValidateTransform();

            if (orthoOn)
            {
                RecalculateOrtho();
                editCamera.projectionMatrix = ortho;
                editCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
            }
            else
            {
                editCamera.projectionMatrix = perspective;
                if (topDownOn)
                    editCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
                else
                    editCamera.transform.rotation = Quaternion.Euler(perspectiveY, perspectiveX, 0);
            }
        }
    }

    /// <summary>
    /// Detaches handlers from the map's pan and scale gestures; the gesture components and tap
    /// gestures are left as they are.
    /// </summary>
    void MapManager_mapWillUnload()
    {
        GameObject modelObject = GameObject.Find("Map/Model");

        if (modelObject == null)
        {
            Debug.LogError("Could not find Map/Model");
            return;
        }

        mapLeftPan.PanStarted -= LeftPan_OnPanStarted;
        mapLeftPan.Panned -= LeftPan_OnPanned;

        mapRightPan.PanStarted -= RightPan_PanStarted;
        mapRightPan.Panned -= RightPan_Panned;

        var mapSimpleScale = modelObject.GetComponent<SimpleScaleGesture>();
        mapSimpleScale.Scaled -= OnScaled;
        mapSimpleScale.ScaleCompleted -= ScaleCompleted;
    }

    bool lockedPanInProgress;

    /// <summary>
    /// Free-view look: the cursor is locked and hidden, and raw mouse axes rotate the camera while
    /// the left button is held. LeftPan_OnPanned ignores pans while the flag is set.
    /// </summary>
    IEnumerator lockedPanCoroutine()
    {
        lockedPanInProgress = true;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        while (Input.GetMouseButton(0))
        {
            yield return null;

            // Divided by screen size so the delta is in the same normalized units as the gesture
            // path.
            Vector2 delta = new Vector2(-Input.GetAxis("Mouse X") / Screen.width, -Input.GetAxis("Mouse Y") / Screen.height);

            pan3DCamera(delta);
        }

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        lockedPanInProgress = false;
    }

    void pan3DCamera(Vector2 delta)
    {
        perspectiveX -= delta.x * 200f * KeyBindings.instance.lookSensitivity;
        perspectiveY += delta.y * 200f * KeyBindings.instance.lookSensitivity * KeyBindings.instance.perspectiveYFactor;
        // Pitch is clamped to ±90 so the view cannot flip past straight up or straight down.
        perspectiveY = Mathf.Clamp(perspectiveY, -90, 90);
        editCamera.transform.rotation = Quaternion.Euler(perspectiveY, perspectiveX, 0);
    }

    Plane panPlane;
    /// <summary>
    /// In top-down, a panning plane is placed at the height of the map point under the pointer, or
    /// at y=0 if no map is hit. Panning keeps that point under the cursor. If both rays miss, the
    /// previous plane is kept.
    /// </summary>
    internal void LeftPan_OnPanStarted(object sender, EventArgs e)
    {
        if (!topDownOn)
        {
            StartCoroutine(lockedPanCoroutine());
            return;
        }

        SimplePanGesture gesture = (SimplePanGesture)sender;
        Ray ray = Camera.main.ScreenPointToRay(gesture.PreviousScreenPosition);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, 1000, Layers.Map.layerMask))
        {
            panPlane = new Plane(Vector3.up, hitInfo.point);
        }
        else
        {
            Plane groundPlane = new Plane(Vector3.up, Vector3.zero);
            float enter;
            if (groundPlane.Raycast(ray, out enter))
                panPlane = new Plane(Vector3.up, ray.GetPoint(enter));
        }
    }

    internal void LeftPan_OnPanned(object sender, EventArgs e)
    {
        if (lockedPanInProgress)
            return;

        SimplePanGesture gesture = (SimplePanGesture)sender;

        if (topDownOn)
        {
            float multiplier = 1;
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                multiplier = 4;

            float enter;
            Ray ray = Camera.main.ScreenPointToRay(gesture.PreviousScreenPosition);
            if (panPlane.Raycast(ray, out enter))
            {
                Vector3 prevPoint = ray.GetPoint(enter);
                ray = Camera.main.ScreenPointToRay(gesture.ScreenPosition);
                if (panPlane.Raycast(ray, out enter))
                {
                    Vector3 currentPoint = ray.GetPoint(enter);

                    // The camera moves opposite to the pointer's world motion, so the grabbed
                    // point follows the pointer. Shift moves it four times as far.
                    Vector3 diff = currentPoint - prevPoint;
                    diff.y = 0;

                    editCamera.transform.position -= diff * multiplier;
                }
            }

            ValidateTransform();
        }
        else
        {
            Debug.Log("should not happen");
            Vector2 delta = gesture.PreviousNormalizedScreenPosition - gesture.NormalizedScreenPosition;

            pan3DCamera(delta);
        }
    }

    Waypoint pannedWaypoint;
    /// <summary>
    /// In path-builder mode, right-dragging a hovered path inserts a waypoint there and forwards
    /// the drag to it. Otherwise pannedWaypoint is cleared so later pans do nothing.
    /// </summary>
    private void RightPan_PanStarted(object sender, EventArgs e)
    {
        if (EditorInput.instance.lastHover is Path && UIMasterController.instance.isBuilderPath)
        {
            Path path = (Path)EditorInput.instance.lastHover;
            pannedWaypoint = path.InsertWaypointAt(EditorInput.instance.lastHoverPosition, EditorInput.instance.lastPathHoverWaypointIndex);

            if (pannedWaypoint != null)
                pannedWaypoint.OnGesturePanStarted(sender, e);
        }
        else
        {
            pannedWaypoint = null;
        }
    }

    private void RightPan_Panned(object sender, EventArgs e)
    {
        if (pannedWaypoint != null)
            pannedWaypoint.OnGesturePanned(sender, e);
    }

    /// <summary>
    /// Keeps the world point under center fixed. The camera's offset from that point is scaled by
    /// the old zoom over the new zoom: 10 units away at zoom 1 becomes 5 at zoom 2. The camera
    /// height is the depth used for ScreenToWorldPoint.
    /// </summary>
    void SetZoom(float newValue, Vector2 center)
    {
        newValue = Mathf.Clamp(newValue, 1, maxZoom);

        Vector3 screenPosition = center;
        screenPosition.z = editCamera.transform.position.y;
        Vector3 pos = editCamera.transform.position;
        Vector3 worldPosition = editCamera.ScreenToWorldPoint(screenPosition);
        pos -= worldPosition;
        pos *= zoom / newValue;
        pos += worldPosition;
        pos.y = editCamera.transform.position.y;
        editCamera.transform.position = pos;
        zoom = newValue;

        ValidateTransform();

        // Perspective zoom sets the height at which the frustum's half height matches the
        // orthographic half size. Base 60, zoom 1 and fov 60 give size 30 and height 30/tan 30° ≈
        // 52.
        if (orthoOn)
        {
            RecalculateOrtho();
            editCamera.projectionMatrix = ortho;
        }
        else
        {
            pos = editCamera.transform.position;
            float size = baseOrthoSize / zoom * 0.5f;
            float height = size / Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
            pos.y = height;
            editCamera.transform.position = pos;
        }
    }

    void Update()
    {
        // A resize changes the aspect, so both matrices are rebuilt and the active one is
        // reapplied.
        if (Screen.width != prevScreenX || Screen.height != prevScreenY)
        {
            // aspect changed, update matrices
            cameraAspect = (float) Screen.width / (float) Screen.height;
            CreateMatrices();
            if (orthoOn)
                editCamera.projectionMatrix = ortho;
            else
                editCamera.projectionMatrix = perspective;

            prevScreenX = Screen.width;
            prevScreenY = Screen.height;
        }

        if (topDownOn)
        {
            // Scrolling over UI is ignored. Each notch scales zoom by 10%, or 40% with shift, so
            // delta 1 gives zoom × 1.1.
            if (!EventSystem.current.IsPointerOverGameObject() && Input.mouseScrollDelta != Vector2.zero)
            {
                float multiplier = 1;
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                    multiplier = 4;

                SetZoom(zoom * (1 + Input.mouseScrollDelta.y * 0.1f * multiplier), Input.mousePosition);
                foreach (var path in StrategyManager.instance.GetAllPaths(false))
                    path.isPathRenderDirty = true;
            }
        }
        else if (UIMasterController.instance.IsAllParallelUIClosed())
        {
            Vector3 local = Vector3.zero;

            if (KeyBindings.instance.cameraForward.TestHold())
            {
                local += Vector3.forward;
            }
            if (KeyBindings.instance.cameraBackward.TestHold())
            {
                local += Vector3.back;
            }
            if (KeyBindings.instance.cameraLeft.TestHold())
            {
                local += Vector3.left;
            }
            if (KeyBindings.instance.cameraRight.TestHold())
            {
                local += Vector3.right;
            }
            if (KeyBindings.instance.cameraDown.TestHold())
            {
                local += Vector3.down;
            }
            if (KeyBindings.instance.cameraUp.TestHold())
            {
                local += Vector3.up;
            }

            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                local *= 6;

            editCamera.transform.position += editCamera.transform.rotation * local * Time.deltaTime * maxZoom;
        }
    }

    [InspectorButton]
    void ToggleOrtho()
    {
        SetOrtho(!orthoOn, topDownOn);
    }

    /// <summary>
    /// Orthographic projection is only allowed in top-down, so the request is forced to perspective
    /// otherwise.
    /// </summary>
    public void SetOrtho(bool setOrtho, bool setTopDown)
    {
        if (!setTopDown && setOrtho)
        {
            Debug.LogError("No ortho in free view!");
            setOrtho = false;
        }

        if (setOrtho != orthoOn || setTopDown != topDownOn)
        {
            bool wasOrtho = orthoOn;
            bool wasTopDown = topDownOn;
            orthoOn = setOrtho;
            topDownOn = setTopDown;

            if (topDownOn != wasTopDown)
                MapManager.instance.currentMap.UpdateStoreyVisibility();

            if (topDownOn && !wasTopDown)
            {
                // Inverse of the height formula in SetZoom: height 52 at fov 60 gives size 30, and
                // zoom 60/30 × 0.5 = 1.
                float size = editCamera.transform.position.y * Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
                zoom = baseOrthoSize / size * 0.5f;
            }

            if (orthoOn)
            {
                if (!wasOrtho)
                {
                    RecalculateOrtho();
                    editCamera.orthographic = true;
                    // Blends to orthographic over one second with an ease-out curve, then lifts
                    // the camera to y=100. The orthographic view size does not depend on height.
                    blender.BlendToMatrix(ortho, 1, InverseMatrixLerpTween, delegate
                        {
                            Vector3 pos = editCamera.transform.position;
                            pos.y = 100;
                            editCamera.transform.position = pos;
                        });
                }
            }
            else
            {
                // Leaving top-down starts the free look straight down, matching the current view.
                if (wasTopDown)
                {
                    perspectiveX = 0;
                    perspectiveY = 90;
                }

                // Sets the height that matches the current view size before blending back to
                // perspective.
                if (wasOrtho)
                {
                    editCamera.orthographic = false;
                    float size = baseOrthoSize / zoom * 0.5f;
                    float height = size / Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
                    Vector3 pos = editCamera.transform.position;
                    pos.y = height;
                    editCamera.transform.position = pos;
                    blender.BlendToMatrix(perspective, 1, MatrixLerpTween, null);
                }
            }

            if (topDownOn && !wasTopDown)
            {
                StartCoroutine(LerpCameraRotationToOrtho(1));
            }
        }
    }

    float MatrixLerpTween(float factor)
    {
        // Ease-in curve: 0.5 maps to about 0.03. The inverse mirrors it into an ease-out curve.
        return Mathf.Pow(factor, 5);
    }

    float InverseMatrixLerpTween(float factor)
    {
        return 1 - MatrixLerpTween(1 - factor);
    }

    IEnumerator LerpCameraRotationToOrtho(float duration)
    {
        float time = 0;

        Quaternion from = editCamera.transform.rotation;
        Quaternion to = Quaternion.Euler(90, 0, 0);

        // Slerps to a straight-down rotation, and the final assignment lands exactly on it.
        while (time < duration)
        {
            time += Time.deltaTime;
            editCamera.transform.rotation = Quaternion.Slerp(from, to, time / duration);
            yield return null;
        }

        editCamera.transform.rotation = to;
    }

    /// <summary>
    /// Serializable view of the live camera settings through the static instance, which must
    /// already exist. Setting these values does not reapply the projection.
    /// </summary>
    [Serializable]
    public class State
    {
        [fsProperty]
        public bool orthoOn
        {
            get
            {
                return instance.orthoOn;
            }
            set
            {
                instance.orthoOn = value;
            }
        }

        [fsProperty]
        public bool topDownOn
        {
            get
            {
                return instance.topDownOn;
            }
            set
            {
                instance.topDownOn = value;
            }
        }

        [fsProperty]
        public float zoom
        {
            get
            {
                return instance.zoom;
            }
            set
            {
                instance.zoom = value;
            }
        }

        [fsProperty]
        public float perspectiveX
        {
            get
            {
                return instance.perspectiveX;
            }
            set
            {
                instance.perspectiveX = value;
            }
        }

        [fsProperty]
        public float perspectiveY
        {
            get
            {
                return instance.perspectiveY;
            }
            set
            {
                instance.perspectiveY = value;
            }
        }

        [fsProperty]
        public Vector3 cameraPosition
        {
            get
            {
                return instance.cameraPosition;
            }
            set
            {
                instance.cameraPosition = value;
            }
        }
    }
}
