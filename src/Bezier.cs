/*
 * Evaluates a cubic Bezier curve at t from four control points.
 */
using UnityEngine;

public class Bezier
{
    public Vector3 p0, p1, p2, p3;

    public Vector3 GetPointAtTime(float t)
    {
        float u = 1 - t;
        return u * u * u * p0 + 3 * u * u * t * p1 + 3 * u * t * t * p2 + t * t * t * p3;
    }
}
