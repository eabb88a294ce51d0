/*
 * Gathers pointer state for each frame into static fields, merging mouse button 0 and touches into
 * one mouse-like model. Several touches act as one pointer at their centroid, and exactly two
 * touches also give pinch and rotation. Click state is suppressed while the pointer is over UI and
 * for one frame after. Touch positions are kept per finger from one frame to the next to compute
 * deltas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PSInput : PSMonoBehaviour
{
    public static Vector3 mousePosition;
    public static Vector3 mouseDelta;
    public static Vector3 mouseDeltaSum;
    public static Vector3 mouseDeltaRelative;
    public static bool isMousePressed;
    public static bool isMouseReleased;
    public static bool isMouseDown;
    public static int multiTouchCount;
    public static float multiTouchRotate;
    public static float multiTouchRotateSum;
    public static float multiTouchPinch;

    private Vector3 lastMousePosition;
    private Vector3 screenInverseFactor;
    private float mousePressTime;
    private Vector3 mousePressPosition;

    public static float timeSinceLastMousePressed;
    public static float timeBetweenClicks;
    private static float mouseReleaseTime;
    public static int previousTouchCount;

    private bool touchPressed;
    private bool lastMouseOverUI;

    private Dictionary<int, Vector2> lastTouchPositions = new Dictionary<int, Vector2>();

    /// <summary>
    /// Returns the finger's movement since the previous frame, or zero for a finger that was not
    /// down then.
    /// </summary>
    private Vector2 GetTouchDelta(int fingerId)
    {
        if (!lastTouchPositions.ContainsKey(fingerId))
            return Vector2.zero;

        foreach (var touch in Input.touches)
        {
            if (touch.fingerId == fingerId)
                return touch.position - lastTouchPositions[fingerId];
        }
        return Vector2.zero;
    }

    void Start()
    {
        // Touches are handled below, so they are kept from also being reported as mouse input.
        Input.simulateMouseWithTouches = false;
        // Multiplied into mouseDelta to give movement as a fraction of the screen: 96 px on a
        // screen 1920 px wide gives 0.05.
        screenInverseFactor = new Vector3(1f / Screen.width, 1f / Screen.height, 0f);
    }

    void Update()
    {
        // Count from the previous frame, because lastTouchPositions is only rebuilt at the end of
        // Update.
        previousTouchCount = lastTouchPositions.Count;
        multiTouchPinch = 0f;
        multiTouchRotate = 0f;
        isMouseDown = false;
        isMousePressed = false;
        isMouseReleased = false;

        mousePosition = Input.mousePosition;
        mouseDelta = mousePosition - lastMousePosition;
        lastMousePosition = mousePosition;

        if (Input.GetMouseButtonDown(0))
        {
            isMousePressed = true;
        }
        if (Input.GetMouseButton(0))
        {
            isMouseDown = true;
        }
        if (Input.GetMouseButtonUp(0))
        {
            isMouseReleased = true;
        }

        if (Input.touchCount > 0)
        {
            Vector2 positionSum = Vector2.zero;
            Vector2 deltaSum = Vector2.zero;
            foreach (var touch in Input.touches)
            {
                positionSum += touch.position;
                deltaSum += GetTouchDelta(touch.fingerId);
            }
            // Touches override the mouse values: position becomes the centroid and delta the
            // average, with new fingers adding zero.
            mousePosition = positionSum / Input.touchCount;
            mouseDelta = deltaSum / Input.touchCount;
            isMouseDown = true;
        }

        if (Input.touchCount == 2)
        {
            Vector2 currentDiff = Input.touches[0].position - Input.touches[1].position;
            // Rebuilds last frame's finger offset: (p0 - d0) - (p1 - d1) = currentDiff - d0 + d1.
            Vector2 previousDiff = currentDiff - GetTouchDelta(Input.touches[0].fingerId) + GetTouchDelta(Input.touches[1].fingerId);
            // Above 1 when the fingers spread apart: fingers 200 px apart that were 100 px apart
            // give 2.
            multiTouchPinch = currentDiff.magnitude / previousDiff.magnitude;
            multiTouchRotate = Vector2.Angle(previousDiff, currentDiff);
            // Vector2.Angle is unsigned; a positive cross z means counter-clockwise turning, which
            // is reported as negative.
            if (Vector3.Cross(previousDiff, currentDiff).z > 0f)
                multiTouchRotate = -multiTouchRotate;
            multiTouchRotateSum += multiTouchRotate;
        }

        // A touch press is reported one frame after its Began phase through touchPressed, and
        // isMouseDown is cleared on the Began frame itself.
        if (touchPressed)
        {
            isMousePressed = true;
            touchPressed = false;
        }

        if (Input.touchCount == 1)
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                touchPressed = true;
                isMouseDown = false;
            }
            if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
                isMouseReleased = true;
        }

        bool mouseOverUI = EventSystem.current.IsPointerOverGameObject() || EventSystem.current.IsPointerOverGameObject(0);
        // Checking lastMouseOverUI too keeps input suppressed for one frame after the pointer
        // leaves UI.
        if (mouseOverUI || lastMouseOverUI)
        {
            mouseDelta = Vector3.zero;
            isMouseDown = false;
            isMousePressed = false;
            isMouseReleased = false;
            lastMouseOverUI = true;
        }
        lastMouseOverUI = mouseOverUI;

        if (isMousePressed)
        {
            mousePressTime = Time.time;
            mousePressPosition = mousePosition;
        }

        if (isMouseReleased)
        {
            timeBetweenClicks = Time.time - mouseReleaseTime;
            mouseReleaseTime = Time.time;
            multiTouchRotateSum = 0f;
        }

        timeSinceLastMousePressed = Time.time - mousePressTime;

        // The release frame still adds its delta, so mouseDeltaSum covers the whole drag; it
        // resets on the next idle frame.
        if (isMouseDown || isMouseReleased)
        {
            mouseDeltaSum += mouseDelta;
        }
        else
        {
            mouseDeltaSum = Vector3.zero;
        }

        multiTouchCount = Input.touchCount;
        mouseDeltaRelative = Vector3.Scale(mouseDelta, screenInverseFactor);

        // Rebuilt every frame so that GetTouchDelta compares against the previous frame only.
        lastTouchPositions.Clear();
        foreach (var touch in Input.touches)
        {
            lastTouchPositions.Add(touch.fingerId, touch.position);
        }
    }
}
