using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cuts a mesh with a plane and keeps one side. Triangles that cross the plane are clipped
/// along it, so the kept part ends exactly on the plane.
/// </summary>
public static class CutMeshByPlane
{
	/// <summary>
	/// Writes into outMesh (made when null) the part of inMesh on the plane's normal side when
	/// expectedSide is true, or on the other side when false. Normal and centre are in the mesh's
	/// space. False, and outMesh left as it was, when nothing is kept.
	/// </summary>
	public static bool GenerateMesh(ref Mesh outMesh, Mesh inMesh, Vector3 normal, Vector3 centre, bool expectedSide)
	{
		if (inMesh == null)
		{
			return false;
		}
		Vector3[] inVertices = inMesh.vertices;
		int[] inTriangles = inMesh.triangles;

		// Signed distance of each vertex, positive on the kept side.
		float[] distances = new float[inVertices.Length];
		for (int i = 0; i < inVertices.Length; i++)
		{
			float distance = Vector3.Dot(normal, inVertices[i] - centre);
			distances[i] = expectedSide ? distance : -distance;
		}

		var cut = new Cut(inVertices, distances);
		for (int i = 0; i + 2 < inTriangles.Length; i += 3)
		{
			cut.AddTriangle(inTriangles[i], inTriangles[i + 1], inTriangles[i + 2]);
		}
		if (cut.triangles.Count == 0)
		{
			return false;
		}

		if (outMesh == null)
		{
			outMesh = new Mesh();
		}
		outMesh.Clear();
		outMesh.SetVertices(cut.vertices);
		outMesh.SetTriangles(cut.triangles, 0);
		outMesh.RecalculateNormals();
		outMesh.RecalculateBounds();
		return true;
	}

	private class Cut
	{
		public readonly List<Vector3> vertices = new List<Vector3>();

		public readonly List<int> triangles = new List<int>();

		private readonly Vector3[] inVertices;

		private readonly float[] distances;

		/// <summary>
		/// Kept source vertices and edge crossings, each added once and shared by the triangles
		/// that use it.
		/// </summary>
		private readonly Dictionary<int, int> keptVertices = new Dictionary<int, int>();

		private readonly Dictionary<long, int> edgeVertices = new Dictionary<long, int>();

		public Cut(Vector3[] inVertices, float[] distances)
		{
			this.inVertices = inVertices;
			this.distances = distances;
		}

		private bool IsKept(int index)
		{
			return distances[index] >= 0f;
		}

		public void AddTriangle(int a, int b, int c)
		{
			int keptCount = (IsKept(a) ? 1 : 0) + (IsKept(b) ? 1 : 0) + (IsKept(c) ? 1 : 0);
			if (keptCount == 0)
			{
				return;
			}
			if (keptCount == 3)
			{
				Emit(Kept(a), Kept(b), Kept(c));
				return;
			}

			// Rotate, keeping the winding, so that a is the vertex on its own side.
			bool aAlone = IsKept(a) != IsKept(b) && IsKept(a) != IsKept(c);
			bool bAlone = IsKept(b) != IsKept(a) && IsKept(b) != IsKept(c);
			if (bAlone)
			{
				int t = a; a = b; b = c; c = t;
			}
			else if (!aAlone)
			{
				int t = c; c = b; b = a; a = t;
			}

			int ab = Crossing(a, b);
			int ca = Crossing(c, a);
			if (keptCount == 1)
			{
				Emit(Kept(a), ab, ca);
			}
			else
			{
				int kb = Kept(b);
				int kc = Kept(c);
				Emit(ab, kb, kc);
				Emit(ab, kc, ca);
			}
		}

		private void Emit(int a, int b, int c)
		{
			triangles.Add(a);
			triangles.Add(b);
			triangles.Add(c);
		}

		private int Kept(int index)
		{
			int result;
			if (!keptVertices.TryGetValue(index, out result))
			{
				result = vertices.Count;
				vertices.Add(inVertices[index]);
				keptVertices[index] = result;
			}
			return result;
		}

		/// <summary>
		/// The point where the edge between a kept and a dropped vertex meets the plane.
		/// </summary>
		private int Crossing(int from, int to)
		{
			long key = from < to ? ((long)from << 32) | (uint)to : ((long)to << 32) | (uint)from;
			int result;
			if (!edgeVertices.TryGetValue(key, out result))
			{
				float t = distances[from] / (distances[from] - distances[to]);
				result = vertices.Count;
				vertices.Add(Vector3.Lerp(inVertices[from], inVertices[to], t));
				edgeVertices[key] = result;
			}
			return result;
		}
	}
}
