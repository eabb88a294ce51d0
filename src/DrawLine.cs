using FullInspector;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class DrawLine : MonoBehaviour
{
    public Material[] lineMaterials;
    /*
        Line is a list of list of waypoints 
        
        .         x
        .     x   
        x x       x
        x       x

        with this algorithm it can be simple converted to grenade trail or separated path
    */

	public Material lineMaterial;

    // Parallel lines
	internal List<Line> lines = new List<Line>();

    // Singleton
    public static DrawLine instance { get; private set; }
	void Awake(){
		// The last DrawLine to wake becomes the instance; Line.Draw reads its materials.
		instance = this;
	}

    void Update() {
        foreach (var line in lines)
            line.StepEffect();
    }

    /*
        copies source sets into the line and prepares them for drawing
    */
    public static void Preprocess(Line line, List<List<Point>> source) {
        if (source == null)
            return;
        // A null source leaves the previous points in place. The lists are new, but the Point
        // objects are shared with source, so Round's sideways nudge also moves the caller's
        // points.
        line.points.Clear();
        foreach (var set in source) {
            var copy = new List<Point>();
            foreach (var p in set)
                copy.Add(p);
            line.points.Add(copy);
        }
        for (int i = 0; i < line.points.Count; i++) {
            var set = line.points[i];
            // These helpers only insert and remove within the list, so their edits reach
            // line.points[i]. Order matters: near duplicates go first, then corners are rounded,
            // then everything is split into 0.1 segments.
            Line.RemoveNearPoints(ref set);
            if (set.Count >= 2) {
                Line.Round(ref set);
                Line.Segmentate(ref set, line.segmentLength);
            }
        }
    }

    internal static void PreprocessRender(Line line) {
    }

    /*
        Serialized model of point
    */
    public class Point {
        public Vector3 pos; // world position 
        public int materialId; // global texture array id 
        public Color color; // a color in segment for the smooth color transition 
        public bool gray; // a flag of disabled path (e.g. player after death) 
        public Vector3? renderPos1; // working property for drawing triangle wall 
        public Vector3? renderPos2; // same 
        public float? uvY; // same 

        public Point(Vector3 pos, int materialId, bool gray) {
            this.pos = pos;
            this.materialId = materialId;
            this.gray = gray;
        }

        public Point(Vector3 pos, Point other) { // copy like constructor 
            this.pos = pos;
            this.materialId = other.materialId;
            this.gray = other.gray;
        }

        public override string ToString()
        {
            return "P " + pos + " " + materialId + " " + gray + " " + color;
        }
    }

    /*
        Main instance of line 

        contains processing and drawing logic 
    */
    public class Line {
        public readonly List<List<Point>> points = new List<List<Point>>();
        private ColorEffect effect = new ColorEffect();

        /// <summary>
        /// 10 degrees in radians. It sets the arc point density and the smallest turn that gets
        /// rounded.
        /// </summary>
        public const float roundAngleStep = 0.17453292f; // 10 degrees 
        internal Color colorBase, colorEffect; // different colors
        internal float segmentLength { // dynamic segments for color transition algorithm 
            get { return 0.1f; }
        }
        internal float lineWidth;
        internal float lineHalfWidth {
            get { return lineWidth * 0.5f; }
        }

        List<VectorLine> vectorLines = new List<VectorLine>();
        public void Draw() { // simplest draw function using vectrosity 
            int i = 0;
            for(int j = 0; j < points.Count; j++) {
                var set = points[j];
                if(set.Count > 1) {
                    List<Color32> colors = null;
                    // viewer mode is simplified without color transitions 
                    if (!UIMasterController.instance.isViewerMode) {
                        colors = set.Select(a => (Color32)a.color).ToList();
                        // There is one color per segment: n points make n - 1 segments, so the
                        // last point's color is dropped.
                        colors.RemoveAt(colors.Count - 1);
                    }
                    if(vectorLines.Count <= i) {
                        vectorLines.Add(new VectorLine("Line", set.Select(a => a.pos).ToList(), 10f, LineType.Continuous, Joins.Weld));
                        if (!UIMasterController.instance.isViewerMode)
                            vectorLines[i].SetColors(colors);
                        else
                            vectorLines[i].color = colorBase;
                        vectorLines[i].material = instance.lineMaterial;
                    } else {
                        vectorLines[i].points3 = set.Select(a => a.pos).ToList();
                        if (!UIMasterController.instance.isViewerMode)
                            vectorLines[i].SetColors(colors);
                        else
                            vectorLines[i].color = colorBase;
                    }
                    // The first point's materialId picks the texture for the whole set and must be
                    // a valid index into lineMaterials.
                    vectorLines[i].texture = instance.lineMaterials[set[0].materialId].mainTexture;
                    vectorLines[i].textureScale = 1;
                    vectorLines[i].Draw3D();
                    // i counts only sets with at least two points, so VectorLines pair with
                    // drawable sets in order, not with indices of points.
                    i++;
                }
            }
            // Destroy the VectorLines left over from sets that disappeared or dropped below two
            // points.
            while(vectorLines.Count > i) {
                var line = vectorLines[vectorLines.Count - 1];
                VectorLine.Destroy(ref line);
                vectorLines.RemoveAt(vectorLines.Count - 1);
            }
		}

        public void Hide() {
            foreach (var line in vectorLines) {
                // A foreach variable cannot be passed by ref, so a local copy is used.
                var tmp = line;
                VectorLine.Destroy(ref tmp);
            }
            vectorLines.Clear();
        }

		public static void Segmentate(ref List<Point> points, float segmentLength) {
			for(int i = 0; i < points.Count - 1; i++) {
				var p1 = points[i].pos;
				var p2 = points[i + 1].pos;
				float d = (p1 - p2).magnitude;
                if(d > segmentLength) {
                    // This inserts floor(d / segmentLength) points, keeping gaps at or below
                    // segmentLength; d = 0.35 gives 3 points spaced 0.0875 apart. New points copy
                    // materialId and gray from the segment start.
                    int segments = Mathf.FloorToInt(d / segmentLength); 
                    for(int j = 0; j < segments; j++) {
                        var p = Vector3.Lerp(p1, p2, (j + 1f) / (segments + 1f));
                        points.Insert(i + j + 1, new Point(p, points[i]));
                    }
                    i += segments;
                }
            }
		}

        /*
            points with distance less then 0.1 u removes
            to prevent ill rounding and extreme precission 
        */
		public static void RemoveNearPoints(ref List<Point> points) {
			for(int i = 0; i < points.Count - 1; i++) { 
				var p1 = points[i].pos;
				var p2 = points[i + 1].pos;
				// A squared distance under 0.01 means the points are closer than 0.1 units. The
				// earlier point is dropped and i steps back to recheck the new pair, so the last
				// point is never removed.
				if((p1 - p2).sqrMagnitude < 0.01f) {
					points.RemoveAt(i);
					i--;
				}
            }
        }

        /*
            Main algorithm of rounding line 

            https://en.wikipedia.org/wiki/B%C3%A9zier_curve
            http://stackoverflow.com/questions/24771828/algorithm-for-creating-rounded-corners-in-a-polygon

            only corner detection
        */
        public static void Round(ref List<Point> points) {
            for (int i = 0; i < points.Count - 2; i++) {
                // rounding will be make only in XZ plane. 
                var p1 = points[i].pos;
                var p2 = points[i + 1].pos;
                var p3 = points[i + 2].pos;
                float ry = p2.y;
                p1.y = 0;
                p2.y = 0;
                p3.y = 0;

                Vector3 d1 = p1 - p2;
                Vector3 d2 = p3 - p2;

                float angle = Vector3.Angle(d1, d2) * Mathf.Deg2Rad;
                // if corner points are in the same line, there is some problem with rounding. to prevent this problem we can move middle point away from the line
                if (angle < 0.003f) { // 0.18 degrees 
                    points[i + 2].pos += new Vector3(-d2.z, 0, d2.x) * 0.01f;
                    p3 = points[i + 2].pos;
                    d2 = p3 - p2;
                }
                float outerAngle = Mathf.PI - angle;
                // The outer angle is the turn at the corner: 0 for a straight run, π for a full
                // reversal.
                if (outerAngle < roundAngleStep) // round step is 10 degrees 
                    continue;

                // also, it is possible to make distance an angle-based as like an effect ideally. But corner rounds also helps to prevent ill problems at segmentation, etc..

                float l = 0.3f; // radius length 
                // dt is the arc radius: for interior angle θ and tangent distance l it is
                // l·tan(θ/2). A right angle with l = 0.3 gives dt = 0.3 and r = 0.42 from corner
                // to centre.
                float dt = l * Mathf.Abs(Mathf.Tan(angle * 0.5f));// tangent length. Used in circumscribed circle calculations 

                // distance to point which is not on the line is so big, so we should make some restriction 
                float minLength = Mathf.Min(d1.magnitude, d2.magnitude) * 0.5f;
                // Each arc takes at most half of either leg, so arcs at neighbouring corners
                // cannot overlap. Legs of 0.4 and 2 give l = 0.2.
                if (l > minLength) {
                    l = minLength;
                    dt = l * Mathf.Abs(Mathf.Tan(angle * 0.5f));
                }
                ////// calculating circumscribed circle 

                // radius 
                float r = Mathf.Sqrt(l * l + dt * dt);
                // circle center 
                var c = p2 + (d1.normalized + d2.normalized).normalized * r;

                // tangents 
                var d1p = p2 + d1.normalized * l;
                var d2p = p2 + d2.normalized * l;

                // if corner is not right we should not round it 
                if (Mathf.Approximately(0, Vector3.Distance(d1p, c)))
                    continue;

                var cross1 = Quaternion.LookRotation(d1p - c);
                var cross2 = Quaternion.LookRotation(d2p - c);

                // new rounded path 
                int sectors = Mathf.CeilToInt(outerAngle / roundAngleStep);
                if (sectors > 2) {
                    Point pe = points[i],
                        pl = points[i + 1];
                    points.RemoveAt(i + 1);
                    for (int j = 0; j < sectors; j++) {
                        // The first half of the arc takes materialId and gray from the point
                        // before the corner; the rest takes them from the removed corner point.
                        var pt = (j <= sectors / 2) ? pe : pl; // if corner start moving this means that corner entry is rounding too so we should use edge point for this 
                        // k runs from 0 to 1 inclusive, so the first and last arc points land on
                        // the tangent points d1p and d2p.
                        float k = (float)j / (sectors - 1);
                        var quat = Quaternion.Lerp(cross1, cross2, k);
                        var pos = c + quat * Vector3.forward * dt;
                        pos.y = ry; // restoring heught back 
                        points.Insert(i + j + 1, new Point(pos, pt));
                    }
                    // The next corner test starts at the last arc point.
                    i += sectors - 1;
                }
			}
		}

        public static void Round(ref List<Vector3> points) { // this stuff used to make golid lines 
            for (int i = 0; i < points.Count - 2; i++) {
                var p1 = points[i];
                var p2 = points[i + 1];
                var p3 = points[i + 2];
                float ry = p2.y;
                p1.y = 0;
                p2.y = 0;
                p3.y = 0;

                Vector3 d1 = p1 - p2;
                Vector3 d2 = p3 - p2;

                float angle = Vector3.Angle(d1, d2) * Mathf.Deg2Rad;
                if (angle < 0.003f) { // 0.18 degrees 
                    points[i + 2] += new Vector3(-d2.z, 0, d2.x) * 0.01f;
                    p3 = points[i + 2];
                    d2 = p3 - p2;
                }
                float outerAngle = Mathf.PI - angle;
                if (outerAngle < roundAngleStep) // round step is 10 degrees 
                    continue;

                float l = 0.3f; // radius length 
                float dt = l * Mathf.Abs(Mathf.Tan(angle * 0.5f));// tangent length. Used in circumscribed circle calculations 

                float minLength = Mathf.Min(d1.magnitude, d2.magnitude) * 0.5f;
                if (l > minLength) {
                    l = minLength;
                    dt = l * Mathf.Abs(Mathf.Tan(angle * 0.5f));
                }
                ////// calculating circumscribed circle 

                float r = Mathf.Sqrt(l * l + dt * dt);
                var c = p2 + (d1.normalized + d2.normalized).normalized * r;

                var d1p = p2 + d1.normalized * l;
                var d2p = p2 + d2.normalized * l;

                var cross1 = Quaternion.LookRotation(d1p - c);
                var cross2 = Quaternion.LookRotation(d2p - c);

                int sectors = Mathf.CeilToInt(outerAngle / roundAngleStep);
                if (sectors > 2) {
                    points.RemoveAt(i + 1);
                    for (int j = 0; j < sectors; j++) {
                        float k = (float)j / (sectors - 1);
                        var quat = Quaternion.Lerp(cross1, cross2, k);
                        var pos = c + quat * Vector3.forward * dt;
                        pos.y = ry;
                        points.Insert(i + j + 1, pos);
                    }
                    i += sectors - 1;
                }
            }
        }

        // step to color effect 
        public void StepEffect() {
            effect.Step(this);
        }
    }

    /*
        A special class to serialize step effect to algorithm efficiency
    */
    public class ColorEffect {
        internal List<float> effectPositions = new List<float>();

        public void Step(Line line) {
            // There is one pulse front per set, kept in step with line.points; new sets start at
            // -2.
            while (effectPositions.Count < line.points.Count)
                effectPositions.Add(-2);
            while (effectPositions.Count > line.points.Count)
                effectPositions.RemoveAt(effectPositions.Count - 1);
            for (int i = 0; i < line.points.Count; i++) {
                var list = line.points[i];
                // The front moves 20 units per second along the set's length.
                effectPositions[i] += Time.deltaTime * 20;
                float d = 0;
                for (int j = 0; j < list.Count; j++) {
                    if (j > 0) {
                        var p1 = list[j - 1].pos;
                        var p2 = list[j].pos;
                        float l = (p1 - p2).magnitude;
                        d += l;
                    }
                    // d is the path length up to point j. Points within 2 units of the front blend
                    // toward colorEffect: fully at the front, not at all at 2 units.
                    float dist = Mathf.Abs(d - effectPositions[i]);
                    float t = 2 - dist;
                    var base_color = list[j].gray ? Color.gray : line.colorBase;
                    if (t > 0) {
                        list[j].color = Color.Lerp(base_color, line.colorEffect, t / 2f);
                    } else {
                        list[j].color = base_color;
                    }
                }
                // Once the front is 2 units past the end, it restarts. A set 10 units long repeats
                // every (10 + 4) / 20 = 0.7 s.
                if (effectPositions[i] > d + 2)
                    effectPositions[i] = -2;
            }
        }
    }
}
