/*
 * Exercises the geometry helpers on a right-angled two-segment polyline, a breadth-first route
 * search, a smooth Bézier curve and the formatting of negative time spans. The distance and
 * closest-point calls leave the start index of the winning segment in `PSMath.lastPolyPointIndex`,
 * and each assertion reads it right after the call that sets it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MathTests
{
	/// <summary>
	/// Two segments: along x from 0 to 10, then along z from 0 to 10.
	/// </summary>
	static readonly Vector3[] corner = { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10) };

	[Fact]
	public void DistanceAndClosestPointToAPolyLineFindTheNearestSegment()
	{
		// The point (5,0,3) lies 3 above the first segment, so the segment starting at index 0
		// wins.
		Assert.Equal(3f, PSMath.DistancePointToPolyLine(new Vector3(5, 0, 3), corner), 4);
		Assert.Equal(0, PSMath.lastPolyPointIndex);

		// The point (12,0,6) lies 2 beside the second segment, which starts at index 1.
		Assert.Equal(2f, PSMath.DistancePointToPolyLine(new Vector3(12, 0, 6), corner), 4);
		Assert.Equal(1, PSMath.lastPolyPointIndex);

		Vector3 closest = PSMath.ClosestPointToPolyLine(new Vector3(12, 0, 6), corner);
		Assert.Equal(new Vector3(10, 0, 6), closest);
		Assert.Equal(1, PSMath.lastPolyPointIndex);
	}

	[Fact]
	public void IgnoreYMeasuresOnTheGroundPlaneOnlyWhileInUse()
	{
		var above = new Vector3(5, 4, 3);
		// `IgnoreY` measures on the ground plane only inside the using block; outside it the same
		// point is sqrt(4² + 3²) = 5 from the first segment.
		using (PSMath.IgnoreY)
			Assert.Equal(3f, PSMath.DistancePointToPolyLine(above, corner), 4);
		Assert.Equal(5f, PSMath.DistancePointToPolyLine(above, corner), 4);
	}

	[Fact]
	public void BreadthFirstSearchFindsTheShortestRoute()
	{
		var graph = new Dictionary<string, string[]>
		{
			{ "a", new[] { "b", "c" } },
			{ "b", new[] { "d" } },
			{ "c", new[] { "e" } },
			{ "d", new[] { "e" } },
			{ "e", new string[0] },
			{ "x", new string[0] },
		};
		// The route a-c-e takes two steps and beats a-b-d-e, which takes three.
		Assert.Equal(new[] { "a", "c", "e" }, BFS.ShortestRoute("a", "e", n => graph[n]));
		// x has no incoming edge, so no route exists and the result is null.
		Assert.Null(BFS.ShortestRoute("a", "x", n => graph[n]));
	}

	[Fact]
	public void SmoothBezierCurvePassesThroughItsControlPoints()
	{
		var curve = new SmoothBezier();
		curve.controlPoints.AddRange(new[] { new Vector3(0, 0, 0), new Vector3(4, 0, 2), new Vector3(8, 0, 0), new Vector3(12, 0, 5) });
		// Three segments of five lines each give 15 rows; column 0 holds a line's start and column
		// 1 its end.
		Vector3[,] lines = curve.GetLines(5);

		Assert.Equal(15, lines.GetLength(0));
		for (int j = 0; j < 3; j++)
		{
			Assert.Equal(curve.controlPoints[j], lines[j * 5, 0]);
			Assert.Equal(curve.controlPoints[j + 1], lines[j * 5 + 4, 1]);
			Assert.Equal(lines[j * 5 + 2, 1], lines[j * 5 + 3, 0]);
		}
	}

	[Fact]
	public void NegativeTimeSpanIsFormattedWithALeadingMinus()
	{
		// -75 s is formatted as the magnitude 1:15 with a leading minus.
		Assert.Equal("-01:15", DateTimeExtensions.ToString(TimeSpan.FromSeconds(-75), "mm:ss"));
		Assert.Equal("02:05", DateTimeExtensions.ToString(TimeSpan.FromSeconds(125), "mm:ss"));
	}
}
