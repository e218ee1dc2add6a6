using System.Collections.Generic;
using UnityEngine;

namespace ZS
{
	/// <summary>
	/// Cuts a mesh with a plane and keeps one side: triangles wholly on that side stay, triangles
	/// across the plane are clipped to it, with positions, normals and uvs interpolated at the cut.
	/// </summary>
	public static class CutMeshByPlane
	{
		private static readonly List<Vector3> sVertices = new List<Vector3>();
		private static readonly List<Vector3> sNormals = new List<Vector3>();
		private static readonly List<Vector2> sUVs = new List<Vector2>();
		private static readonly List<int> sTriangles = new List<int>();

		/// <summary>
		/// normal and centre are in the mesh's local space; expectedSide true keeps the side the
		/// normal points to. outMesh is created when null and overwritten otherwise. Returns false,
		/// leaving outMesh alone, when there is no source mesh or nothing is left on that side.
		/// </summary>
		public static bool GenerateMesh(ref Mesh outMesh, Mesh inMesh, Vector3 normal, Vector3 centre, bool expectedSide)
		{
			if (inMesh == null)
			{
				return false;
			}

			Vector3[] vertices = inMesh.vertices;
			Vector3[] normals = inMesh.normals;
			Vector2[] uvs = inMesh.uv;
			int[] triangles = inMesh.triangles;
			bool hasNormals = normals != null && normals.Length == vertices.Length;
			bool hasUVs = uvs != null && uvs.Length == vertices.Length;
			float sign = expectedSide ? 1f : -1f;

			sVertices.Clear();
			sNormals.Clear();
			sUVs.Clear();
			sTriangles.Clear();

			// Signed distances, positive on the kept side; each clipped polygon is at most four
			// corners (a triangle cut once).
			float[] distance = new float[3];
			int[] polygon = new int[4];

			for (int t = 0; t + 2 < triangles.Length; t += 3)
			{
				int count = 0;
				for (int c = 0; c < 3; ++c)
				{
					distance[c] = sign * Vector3.Dot(vertices[triangles[t + c]] - centre, normal);
				}

				for (int c = 0; c < 3; ++c)
				{
					int next = (c + 1) % 3;
					int a = triangles[t + c];
					int b = triangles[t + next];
					if (distance[c] >= 0f)
					{
						polygon[count++] = AddVertex(vertices, normals, uvs, hasNormals, hasUVs, a, a, 0f);
					}
					// An edge that crosses the plane adds the point where it meets it.
					if ((distance[c] >= 0f) != (distance[next] >= 0f))
					{
						float lerp = distance[c] / (distance[c] - distance[next]);
						polygon[count++] = AddVertex(vertices, normals, uvs, hasNormals, hasUVs, a, b, lerp);
					}
				}

				// Fan out the kept polygon in the source winding order.
				for (int i = 1; i + 1 < count; ++i)
				{
					sTriangles.Add(polygon[0]);
					sTriangles.Add(polygon[i]);
					sTriangles.Add(polygon[i + 1]);
				}
			}

			if (sTriangles.Count == 0)
			{
				return false;
			}

			if (outMesh == null)
			{
				outMesh = new Mesh();
			}
			outMesh.Clear();
			outMesh.vertices = sVertices.ToArray();
			if (hasNormals)
			{
				outMesh.normals = sNormals.ToArray();
			}
			if (hasUVs)
			{
				outMesh.uv = sUVs.ToArray();
			}
			outMesh.triangles = sTriangles.ToArray();
			outMesh.RecalculateBounds();
			return true;
		}

		private static int AddVertex(Vector3[] vertices, Vector3[] normals, Vector2[] uvs, bool hasNormals, bool hasUVs, int a, int b, float lerp)
		{
			sVertices.Add(Vector3.Lerp(vertices[a], vertices[b], lerp));
			if (hasNormals)
			{
				sNormals.Add(Vector3.Lerp(normals[a], normals[b], lerp).normalized);
			}
			if (hasUVs)
			{
				sUVs.Add(Vector2.Lerp(uvs[a], uvs[b], lerp));
			}
			return sVertices.Count - 1;
		}
	}
}
