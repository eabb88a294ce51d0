/*
 * Geometry helpers that find the distance and closest point from a point to segments, polylines,
 * arcs and discs. Arcs and discs are approximated by a 60-vertex polyline built by
 * SetDiscSectionPoints and then measured one segment at a time, each projection clamped to the
 * segment's ends. Two pieces of static state are shared by all callers: the ignoreY flag, which
 * flattens distance queries while an IgnoreY scope is open, and lastPolyPointIndex, which records
 * the winning segment of the last polyline query.
 */
using UnityEngine;
using System;

public static class PSMath
{
	static bool ignoreY = false;
	/// <summary>
	/// Each access sets the flag and returns a helper meant for a using block. The flag is a single
	/// bool, so disposing any helper clears it.
	/// </summary>
	public static IDisposable IgnoreY { get { return new PSMathIgnoreYHelper(); } }
	public class PSMathIgnoreYHelper : IDisposable
	{
		public PSMathIgnoreYHelper() {
			ignoreY = true;
		}
		public void Dispose() {
			ignoreY = false;
		}
	}

	public static float PointOnLineParameter(Vector3 point, Vector3 linePoint, Vector3 lineDirection){
		// Returns t such that linePoint + t * lineDirection is the foot of the perpendicular. The
		// result is unclamped and the direction need not be unit length: point (2,1,0), linePoint
		// at the origin and direction (4,0,0) give 8/16 = 0.5.
		return Vector3.Dot(lineDirection,(point-linePoint))/lineDirection.sqrMagnitude;
	}

	public static Vector3 ProjectPointLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd, out float parameter) {
		var toPoint = point - lineStart;
		var line = lineEnd - lineStart;
		var lineLength = line.magnitude;
		var direction = line;
		// A segment of near-zero length keeps its raw direction instead of being divided by its
		// length.
		if (lineLength > 1e-06f) {
			direction /= lineLength;
		}

		var distanceAlongLine = Vector3.Dot(direction, toPoint);
		// Clamping keeps the result on the segment. For start (0,0,0), end (10,0,0) and point
		// (15,3,0), 15 clamps to 10, so parameter is 1 and the end point is returned.
		distanceAlongLine = Mathf.Clamp(distanceAlongLine, 0f, lineLength);
		parameter = distanceAlongLine/lineLength;
		return lineStart + direction * distanceAlongLine;
	}
	public static Vector3 ProjectPointLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd) {
		float parameterValue;
		return ProjectPointLine(point, lineStart, lineEnd, out parameterValue);
	}
	public static float DistancePointToLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd, out float parameter) {
		// The parameters are copies of the Vector3 struct, so zeroing Y here does not affect the
		// caller. ProjectPointLine itself ignores the flag.
		if (ignoreY) {
			point.y = 0f;
			lineStart.y = 0f;
			lineEnd.y = 0f;
		}
		return Vector3.Magnitude(ProjectPointLine(point, lineStart, lineEnd, out parameter) - point);
	}

	public static float DistancePointToLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd) {
		if (ignoreY) {
			point.y = 0f;
			lineStart.y = 0f;
			lineEnd.y = 0f;
		}
		return Vector3.Magnitude(ProjectPointLine(point, lineStart, lineEnd) - point);
	}

	public static float DistancePointToDisc(Vector3 point, Vector3 center, Vector3 normal, float radius)
	{
		// The crossing with the up vector gives a start direction that lies in the disc's plane. A
		// normal nearly parallel to up makes that crossing near zero, so the right vector is used
		// instead.
		var from = Vector3.Cross(normal, Vector3.up);
		if (from.sqrMagnitude < 0.001f)
		{
			from = Vector3.Cross(normal, Vector3.right);
		}
		return DistancePointToArc(point, center, normal, from, 360f, radius);
	}

	public static Vector3 ClosestPointToDisc(Vector3 point, Vector3 center, Vector3 normal, float radius)
	{
		var from = Vector3.Cross(normal, Vector3.up);
		if (from.sqrMagnitude < 0.001f)
		{
			from = Vector3.Cross(normal, Vector3.right);
		}
		return ClosestPointToArc(point, center, normal, from, 360f, radius);
	}

	internal static void SetDiscSectionPoints(Vector3[] dest, int count, Vector3 center, Vector3 normal, Vector3 from, float angle, float radius)
	{
		from.Normalize();
		// The angle is split into count-1 steps, so the first and last points lie at 0 and at the
		// full angle. With 60 points and 360 degrees each step is about 6.1 degrees, and the ring
		// closes on itself.
		var rotation = Quaternion.AngleAxis(angle / (count - 1f), normal);
		var point = from * radius;
		for (int i = 0; i < count; i++)
		{
			dest[i] = center + point;
			point = rotation * point;
		}
	}

	public static float DistancePointToArc(Vector3 point, Vector3 center, Vector3 normal, Vector3 from, float angle, float radius)
	{
		// Sixty vertices give 59 segments, so the result approximates the true arc distance.
		var points = new Vector3[60];
		SetDiscSectionPoints(points, 60, center, normal, from, angle, radius);
		return DistancePointToPolyLine(point, points);
	}

	public static Vector3 ClosestPointToArc(Vector3 point, Vector3 center, Vector3 normal, Vector3 from, float angle, float radius)
	{
		var points = new Vector3[60];
		SetDiscSectionPoints(points, 60, center, normal, from, angle, radius);
		return ClosestPointToPolyLine(point, points);
	}

	public static int lastPolyPointIndex = 0;
	/// <summary>
	/// At least two points are required. lastPolyPointIndex is the index of the start vertex of the
	/// nearest segment; on ties the earlier segment wins because the comparison is strict.
	/// </summary>
	public static float DistancePointToPolyLine(Vector3 point, params Vector3[] points) {
		float result = DistancePointToLine(point, points[0], points[1]);
		lastPolyPointIndex = 0;
		for (int i = 2; i < points.Length; i++) {
			float distanceCurrent = DistancePointToLine(point, points[i-1], points[i]);
			if (distanceCurrent < result) {
				result = distanceCurrent;
				lastPolyPointIndex = i - 1;
			}
		}
		return result;
	}

	/// <summary>
	/// The parameter of the nearest segment is kept so that the closest point can be rebuilt by
	/// Lerp between that segment's endpoints. lastPolyPointIndex is updated as well.
	/// </summary>
	public static Vector3 ClosestPointToPolyLine(Vector3 point, params Vector3[] vertices) {
		float parameter;
		float distance = DistancePointToLine(point, vertices[0], vertices[1], out parameter);
		var closestPointIndex = 0;
		float parameterCurrent;
		for (int i = 2; i < vertices.Length; i++) {
			if ((DistancePointToLine(point, vertices[i-1], vertices[i], out parameterCurrent)) < distance) {
				// The distance is recomputed with the overload that has no out parameter; under
				// the same ignoreY setting it gives the value just compared.
				distance = DistancePointToLine(point, vertices[i-1], vertices[i]);
				closestPointIndex = i-1;
				parameter = parameterCurrent;
			}
		}

		lastPolyPointIndex = closestPointIndex;
		var start = vertices[closestPointIndex];
		var end = vertices[closestPointIndex+1];
		// Lerp uses the stored vertices with their original Y, even when the parameter was found
		// with Y ignored.
		return Vector3.Lerp(start, end, parameter);
	}
}
