/*
 * Builds a smooth curve through controlPoints by joining one cubic Bézier per neighbouring pair,
 * and samples it as line segments. GetLines first resizes the reused beziers list to one fewer
 * than the control point count. CalculateInnerPoints then fills each curve's inner handles from
 * CalculateTangent, and GetLines samples each curve at evenly spaced times.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

/*
    Draws a smooth curve through control points by joining cubic bezier curves 
*/
public class SmoothBezier
{

    public List<Vector3> controlPoints = new List<Vector3>();

    List<Bezier> beziers = new List<Bezier>();

    /// <summary>
    /// Row k holds the start and end of one segment. For example, 3 control points with 4 segments
    /// give 2 curves and 8 rows with a step of 0.25; row 5 (j=1, i=1) runs along curve 1 from
    /// t=0.25 to t=0.5.
    /// </summary>
    public Vector3[,] GetLines(int numSegmentsPerBezier)
    {

        while (beziers.Count < controlPoints.Count - 1) {
            beziers.Add(new Bezier());
        }
        while(beziers.Count > controlPoints.Count - 1) {
            beziers.RemoveAt(beziers.Count - 1);
        }

        CalculateInnerPoints();

        Vector3[,] lines = new Vector3[numSegmentsPerBezier * beziers.Count, 2];

        float stepLength = 1 / (float)numSegmentsPerBezier;

        for (int j = 0; j < beziers.Count; j++)
        {
            for (int i = 0; i < numSegmentsPerBezier; i++)
            {
                lines[numSegmentsPerBezier * j + i, 0] = beziers[j].GetPointAtTime(i * stepLength);
                lines[numSegmentsPerBezier * j + i, 1] = beziers[j].GetPointAtTime((i + 1) * stepLength);
            }
        }


        return lines;
    }

    void CalculateInnerPoints()
    {
        int n = controlPoints.Count - 1;
        Vector3[] p1 = new Vector3[n];
        Vector3[] p2 = new Vector3[n];

        CalculateTangent(controlPoints, ref p1, ref p2);

        for (int i = 0; i < n; i++)
        {
            beziers[i].p0 = controlPoints[i];
            beziers[i].p1 = p1[i];
            beziers[i].p2 = p2[i];
            beziers[i].p3 = controlPoints[i + 1];
        }
    }

    /// <summary>
    /// Solves a tridiagonal system for the first inner handle of each curve, then derives the
    /// second handles so that neighbouring curves share tangents at every joint.
    /// </summary>
    void CalculateTangent(List<Vector3> K, ref Vector3[] p1, ref Vector3[] p2)
    {
        int n = K.Count - 1;
        float[] a = new float[n];
        float[] b = new float[n];
        float[] c = new float[n];
        Vector3[] r = new Vector3[n];

        a[0] = 0;
        b[0] = 2;
        c[0] = 1;
        r[0] = K[0] + 2f * K[1];

        for (int i = 1; i < n - 1; i++)
        {
            a[i] = 1;
            b[i] = 4;
            c[i] = 1;
            r[i] = 4f * K[i] + 2f * K[i + 1];
        }

        a[n - 1] = 2;
        b[n - 1] = 7;
        c[n - 1] = 0;
        r[n - 1] = 8f * K[n - 1] + K[n];

        // Forward elimination of the Thomas algorithm removes the sub-diagonal a from each row.
        for (int i = 1; i < n; i++)
        {
            float p = a[i] / b[i - 1];
            b[i] = b[i] - p * c[i - 1];
            r[i] = r[i] - p * r[i - 1];
        }

        // Back substitution solves from the last row upward.
        p1[n - 1] = r[n - 1] / b[n - 1];

        for (int i = n - 2; i >= 0; --i)
        {
            p1[i] = (r[i] - c[i] * p1[i + 1]) / b[i];
        }

        for (int i = 0; i < n - 1; i++)
        {
            // Mirrors the next curve's first handle about the shared point, keeping the curve
            // smooth where two curves join.
            p2[i] = 2f * K[i + 1] - p1[i + 1];
        }

        // The final curve's second handle uses the end condition: halfway between the last point
        // and that curve's first handle.
        p2[n - 1] = 0.5f * (K[n] + p1[n - 1]);
    }
}
