// Replacement for the PathCreation plug-in, written for this project: a polyline path with the members src calls.
using System.Collections.Generic;
using UnityEngine;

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

/// <summary>A polyline through world points.</summary>
public class VertexPath
{
	readonly Vector3[] world;
	readonly Vector3 tPos, tScale;
	readonly Quaternion tRot;

	public Vector3[] localPoints { get; }
	public int NumPoints { get { return world.Length; } }

	public VertexPath(Transform space, IList<Vector3> local)
	{
		localPoints = local == null ? new Vector3[0] : new List<Vector3>(local).ToArray();
		tPos = space == null ? Vector3.zero : space.position;
		tRot = space == null ? Quaternion.identity : space.rotation;
		tScale = space == null ? Vector3.one : space.lossyScale;
		world = new Vector3[localPoints.Length];
		for (int i = 0; i < world.Length; i++)
		{
			world[i] = space == null ? localPoints[i] : space.TransformPoint(localPoints[i]);
		}
	}

	internal bool Matches(Transform space, List<Vector3> local)
	{
		if (local == null || local.Count != localPoints.Length) return false;
		for (int i = 0; i < localPoints.Length; i++) if (local[i] != localPoints[i]) return false;
		return space.position == tPos && space.lossyScale == tScale && space.rotation == tRot;
	}

	/// <summary>The i-th point in world space.</summary>
	public Vector3 GetPoint(int index) { return world[index]; }
}
