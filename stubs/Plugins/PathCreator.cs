// Replacement for the PathCreation plug-in, written for this project: a polyline path with the members src calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>What a path query does past the ends: wrap round, bounce back, or stay at the end.</summary>
public enum EndOfPathInstruction { Loop, Reverse, Stop }

/// <summary>Holds the path's points (in the local space of its transform); `path` gives them in world space.</summary>
public class PathCreator : MonoBehaviour
{
	/// <summary>The path's points in order, in the local space of this transform; set by the start.</summary>
	[EngineData] public List<Vector3> points = new List<Vector3>();

	VertexPath cached;

	/// <summary>The polyline in world space, rebuilt when the points or the transform changed.</summary>
	public VertexPath path
	{
		get
		{
			if (cached == null || !cached.Matches(transform, points)) cached = new VertexPath(transform, points);
			return cached;
		}
	}
}

/// <summary>A polyline through world points, measured by distance along it.</summary>
public class VertexPath
{
	readonly Vector3[] world;
	readonly float[] cumulative;
	readonly Vector3 tPos, tScale;
	readonly Quaternion tRot;

	public Vector3[] localPoints { get; }
	public int NumPoints { get { return world.Length; } }
	public float length { get; }
	/// <summary>Distance along the path at each point (0 at the first).</summary>
	public float[] cumulativeLengthAtEachVertex { get { return (float[])cumulative.Clone(); } }

	public VertexPath(Transform space, IList<Vector3> local)
	{
		localPoints = local == null ? new Vector3[0] : new List<Vector3>(local).ToArray();
		tPos = space == null ? Vector3.zero : space.position;
		tRot = space == null ? Quaternion.identity : space.rotation;
		tScale = space == null ? Vector3.one : space.lossyScale;
		world = new Vector3[localPoints.Length];
		cumulative = new float[localPoints.Length];
		for (int i = 0; i < world.Length; i++)
		{
			world[i] = space == null ? localPoints[i] : space.TransformPoint(localPoints[i]);
			if (i > 0) cumulative[i] = cumulative[i - 1] + Vector3.Distance(world[i - 1], world[i]);
		}
		length = world.Length == 0 ? 0f : cumulative[world.Length - 1];
	}

	internal bool Matches(Transform space, List<Vector3> local)
	{
		if (local == null || local.Count != localPoints.Length) return false;
		for (int i = 0; i < localPoints.Length; i++) if (local[i] != localPoints[i]) return false;
		return space.position == tPos && space.lossyScale == tScale && space.rotation == tRot;
	}

	/// <summary>The i-th point in world space.</summary>
	public Vector3 GetPoint(int index) { return world[index]; }

	public Vector3 GetPointAtDistance(float distance, EndOfPathInstruction end = EndOfPathInstruction.Loop)
	{
		if (world.Length == 0) return tPos;
		if (world.Length == 1 || length <= 0f) return world[0];
		float d = Wrap(distance, end);
		int i = SegmentAt(d);
		float seg = cumulative[i + 1] - cumulative[i];
		return seg <= 0f ? world[i] : Vector3.Lerp(world[i], world[i + 1], (d - cumulative[i]) / seg);
	}

	/// <summary>t from 0 (first point) to 1 (last point), by distance.</summary>
	public Vector3 GetPointAtTime(float t, EndOfPathInstruction end = EndOfPathInstruction.Loop) { return GetPointAtDistance(t * length, end); }

	public float GetClosestDistanceAlongPath(Vector3 worldPoint)
	{
		if (world.Length < 2) return 0f;
		float best = float.MaxValue, bestDistance = 0f;
		for (int i = 0; i < world.Length - 1; i++)
		{
			Vector3 a = world[i], ab = world[i + 1] - a;
			float len2 = ab.sqrMagnitude;
			float f = len2 <= 0f ? 0f : Mathf.Clamp01(Vector3.Dot(worldPoint - a, ab) / len2);
			float dist2 = (a + ab * f - worldPoint).sqrMagnitude;
			if (dist2 < best) { best = dist2; bestDistance = cumulative[i] + f * (cumulative[i + 1] - cumulative[i]); }
		}
		return bestDistance;
	}

	public Vector3 GetClosestPointOnPath(Vector3 worldPoint) { return GetPointAtDistance(GetClosestDistanceAlongPath(worldPoint), EndOfPathInstruction.Stop); }

	/// <summary>0..1 along the path at the point closest to worldPoint.</summary>
	public float GetClosestTimeOnPath(Vector3 worldPoint) { return length <= 0f ? 0f : GetClosestDistanceAlongPath(worldPoint) / length; }

	float Wrap(float d, EndOfPathInstruction end)
	{
		switch (end)
		{
			case EndOfPathInstruction.Loop: return Mathf.Repeat(d, length);
			case EndOfPathInstruction.Reverse: return Mathf.PingPong(d, length);
			default: return Mathf.Clamp(d, 0f, length);
		}
	}

	// index i of the segment [i, i+1] holding distance d (0 <= d <= length)
	int SegmentAt(float d)
	{
		int lo = 0, hi = world.Length - 2;
		while (lo < hi)
		{
			int mid = (lo + hi + 1) / 2;
			if (cumulative[mid] <= d) lo = mid; else hi = mid - 1;
		}
		return lo;
	}
}
