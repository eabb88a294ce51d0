/*
 * Moves a player along a polyline over time as one long timeline event. CalculateLength reads and
 * updates the sequence's shared PlayerPreviewEventData and Player data. It measures every segment
 * and stores its heading, then returns the path length divided by a speed chosen from the player
 * behaviour. Interpolate and the position queries each map a time fraction to a distance along the
 * path, then to a segment and a fraction within it. CalculateLength must run before these, since
 * they depend on fullLength and angles.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class PathSegmentEvent : TimeLineEventLong {
	private List<Vector3> points;
	private Transform player;
	/// <summary>
	/// Yaw in degrees of each segment, in point order, rebuilt by CalculateLength.
	/// </summary>
	private readonly List<float> angles = new List<float>();

	/// <summary>
	/// Heading carried over from the previous event through shared data; turning starts from it.
	/// </summary>
	private float? firstAngle;
	private bool strafe = false;
	private float fullLength = 0f;
	/// <summary>
	/// Distance over which the player turns from firstAngle to the path heading; shortened to the
	/// path length when the path is shorter.
	/// </summary>
	private float rotateLength = 0.5f;
	private PlayerBehaviour behaviour;

	public PathSegmentEvent(List<Vector3> points, Transform player) {
		this.points = points;
		this.player = player;
		DrawLine.Line.Round(ref this.points);
	}

	/// <summary>
	/// Normal speed unless the behaviour is Fast or Cautious.
	/// </summary>
	private float speed {
		get {
			float _speed = PreviewManager.instance.normalSpeed;
			if(this.behaviour == PlayerBehaviour.Fast) {
				_speed = PreviewManager.instance.fastSpeed;
			}
			if(this.behaviour == PlayerBehaviour.Cautious) {
				_speed = PreviewManager.instance.cautiousSpeed;
			}
			return _speed;
		}
	}

	protected override bool alwaysInterpolateEnds
	{
		get { return true; }
	}

	protected override float CalculateLength (TimeLine timeLine)
	{
		var data = sequence.GetData<PlayerPreviewEventData>();
		this.firstAngle = data.angle;
		this.strafe = data.strafe;
		// The strafe flag is consumed here, so a later event reading the same data sees false.
		data.strafe = false;
		this.behaviour = sequence.GetData<Player>().behaviour;
		fullLength = 0f;
		angles.Clear();
		for(int i = 0; i < points.Count - 1; ++i) {
			Vector3 vector = points[i + 1] - points[i];
			fullLength += vector.magnitude;
			angles.Add( Quaternion.LookRotation( vector, Vector3.up ).eulerAngles.y );
		}
		// This lowers the stored field, so it never grows back on a later iteration.
		if(rotateLength > fullLength) {
			rotateLength = fullLength;
		}

		if(this.strafe) {
			// When strafing, the heading handed to the next event stays the entry heading;
			// otherwise it is the last segment's heading.
			data.angle = this.firstAngle.Value;
		} else {
			if(points.Count >= 2) {
				data.angle = angles[angles.Count-1];
			}
		}
		// Example: 10 units of path at speed 5 gives a length of 2.
		return  fullLength / speed;
	}

	protected override void Interpolate(float factor) {
		// Example: segments of 3 and 4 units with factor 0.5 give passedLength 3.5. That falls in
		// the second segment at progress 0.5 / 4 = 0.125.
		float passedLength = factor * fullLength;
		float from = 0f;
		for(int i = 0; i < points.Count - 1; ++i) {
			Vector3 vector = points[i + 1] - points[i];
			float fromPrev = from;
			from += vector.magnitude;
			// At a shared corner both segments match, and the later one writes last.
			if(fromPrev <= passedLength && passedLength <= from) {
				float vectorLength = from - fromPrev;
				float vectorProgress = (passedLength - fromPrev) / vectorLength;
				Vector3 position = Vector3.Lerp( points[i], points[i + 1], vectorProgress );
				player.position = position;
				float newAngle = angles[i];
				if(this.strafe){
					newAngle = this.firstAngle.Value;
				} else {
					// During the first rotateLength units the yaw eases from firstAngle toward the
					// segment heading using shortest-arc LerpAngle.
					if(passedLength < rotateLength){
						if(this.firstAngle != null){
							newAngle = Mathf.LerpAngle(this.firstAngle.Value, newAngle, passedLength/rotateLength);
						}
					}
				}
				player.rotation = Quaternion.AngleAxis(newAngle, Vector3.up);
			}
		}
	}

	/// <summary>
	/// Urci, jestli je cas v intervalu udalosti
	/// </summary>
	/// <param name="time">Cas v sekvenci</param>
	/// <param name="cornerIndex">Pokud cas splnuje interval, index rohu v ramci udalosti</param>
	/// <param name="factor">Pokud cas splnuje interval, pomer vysledku udalosti</param>
	/// <returns>Index vysledku</returns>
	public int IsTimeInSegment(float time, out int cornerIndex, out float factor) {
		// Returns -1 before the event, 1 after it or when it has zero length, and 0 inside it.
		// When inside, it also outputs the segment index and the fraction within that segment.
		cornerIndex = -1;
		factor = 0f;
		if(time < beginTime) {
			return -1;
		}
		if(time > beginTime + this.length || length == 0f) {
			return 1;
		}
		float timeFactor = (time - beginTime) / length;

		float from = 0f;
		float passedLength = timeFactor * fullLength;
		for(int i = 0; i < points.Count - 1; ++i) {
			Vector3 vector = points[i + 1] - points[i];
			float fromPrev = from;
			from += vector.magnitude;
			if(fromPrev <= passedLength && passedLength <= from) {
				cornerIndex = i;
				float vectorLength = from - fromPrev;
				factor = (passedLength - fromPrev) / vectorLength;
				return 0;
			}
		}
		throw new Exception( "Should not happen!" );
	}

	public bool IsCutTimeInSegment(out int cornerIndex, out float factor) {
		// Checks the sequence's cut time against this segment.
		return IsTimeInSegment( sequence.cutFrom, out cornerIndex, out factor ) == 0;
	}

	/// <summary>
	/// Same mapping as IsTimeInSegment, but it returns the interpolated point, or null outside the
	/// event or when the event has zero length.
	/// </summary>
	public Vector3? GetSegmentPosition(float time) {
		if(time < beginTime) {
			return null;
		}
		if(time > beginTime + this.length || length == 0f) {
			return null;
		}
		float timeFactor = (time - beginTime) / length;

		float from = 0f;
		float passedLength = timeFactor * fullLength;
		for(int i = 0; i < points.Count - 1; ++i) {
			Vector3 vector = points[i + 1] - points[i];
			float fromPrev = from;
			from += vector.magnitude;
			if(fromPrev <= passedLength && passedLength <= from) {
				float vectorLength = from - fromPrev;
				float factor = (passedLength - fromPrev) / vectorLength;
				return Vector3.Lerp( points[i], points[i + 1], factor );
			}
		}
		throw new Exception( "Should not happen!" );
	}

	public Vector3? GetCutSegmentPosition() {
		return GetSegmentPosition( sequence.cutFrom );
	}
}
