/*
 * Builds and caches a wall mesh: a vertical band of quads of the given height along a circular arc
 * of the given radius, from minAngle to maxAngle. When the arc is shorter than a full turn, two
 * quads back to the centre close it. Create takes the serialized settings, overrides the angles
 * and radius, and assigns the result. Meshes are shared across all instances through a static
 * dictionary keyed by the settings. SetConstraintParent attaches the object to a parent through
 * source 0 of its ParentConstraint.
 */
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Animations;

public class ZS_SphereMesh : ZS_PoolObject
{
	[System.Serializable]
	private struct SphereGenerationSettings : System.IComparable<SphereGenerationSettings>, System.IEquatable<SphereGenerationSettings>
	{
		public float radius;
		public float height;

		public float minAngle;
		public float maxAngle;

		public float anglePerEdge;

		/// <summary>
		/// Compares all five fields exactly, which makes equality agree with GetHashCode so the
		/// struct can serve as a dictionary key through IEquatable.
		/// </summary>
		public static bool operator ==(SphereGenerationSettings lhs, SphereGenerationSettings rhs) {
			return lhs.radius == rhs.radius &&
				lhs.height == rhs.height &&
				lhs.minAngle == rhs.minAngle &&
				lhs.maxAngle == rhs.maxAngle &&
				lhs.anglePerEdge == rhs.anglePerEdge;
		}

		public static bool operator !=(SphereGenerationSettings lhs, SphereGenerationSettings rhs) {
			return !(lhs == rhs);
		}

		public override bool Equals(object obj) {
			throw new System.Exception();
		}

		public override int GetHashCode() {
			// Each field's hash is folded in as hash * 23 + fieldHash, starting from 17; overflow
			// wraps.
			int hash = 17;
			const int modifier = 23;

			hash = hash * modifier + radius.GetHashCode();
			hash = hash * modifier + height.GetHashCode();
			hash = hash * modifier + minAngle.GetHashCode();
			hash = hash * modifier + maxAngle.GetHashCode();
			hash = hash * modifier + anglePerEdge.GetHashCode();
			return hash;
		}

		int System.IComparable<SphereGenerationSettings>.CompareTo(SphereGenerationSettings other) {
			throw new System.Exception();
		}
		bool System.IEquatable<SphereGenerationSettings>.Equals(SphereGenerationSettings other) {
			return this == other;
		}
	}

	/// <summary>
	/// Entries are only ever added, so every distinct settings value keeps its mesh for the life of
	/// the process.
	/// </summary>
	private static Dictionary<SphereGenerationSettings, Mesh> sValidMeshes = new Dictionary<SphereGenerationSettings, Mesh>();

	[SerializeField]
	[HideInInspector]
	private CachedComponent<ParentConstraint> parentConstraint;

	private ParentConstraint ParentConstraint {
		get {
			return parentConstraint.GetComponent;
		}
	}
	
	[SerializeField]
	private SphereGenerationSettings sphereGenerationSettings;

	[SerializeField]
	private MeshFilter meshFilter;

	public ZS_SphereMesh() {
		parentConstraint = new CachedComponent<ParentConstraint>(
			this,
			ESourceOfCachedComponent.kFromSelf,
			cacheOnAwake: true,
			searchParent: true,
			includeInactive: false,
			allowExpensiveSearch: false
		);
	}
	
	public void Create(float radiusShownMinAngle, float radiusShownMaxAngle, float radiusShownDistance) {
		// Height and anglePerEdge keep their serialized values; a null result from GenerateMesh is
		// assigned as it is.
		var settings = sphereGenerationSettings;
		settings.minAngle = radiusShownMinAngle;
		settings.maxAngle = radiusShownMaxAngle;
		settings.radius = radiusShownDistance;

		meshFilter.mesh = GenerateMesh(settings);
	}

	private static Mesh GenerateMesh(SphereGenerationSettings settings) {
		// A step of zero or less would never advance the segment loop.
		if(settings.anglePerEdge <= 0f) {
			DebugWrapper.LogException("The given anglePerEdge is equal or less than 0");
			return null;
		}

		// Any span of a full turn or more becomes exactly 0 to 360, so all full circles share one
		// cache entry and get no end caps.
		if(settings.maxAngle - settings.minAngle >= 360f) {
			settings.minAngle = 0f;
			settings.maxAngle = 360f;
		}

		Mesh mesh;
		// The lookup uses the normalised settings, so equivalent requests hit the same mesh.
		if(sValidMeshes.TryGetValue(settings, out mesh)) {
			return mesh;
		}
		else {
			mesh = new Mesh();
			var vertices = new List<Vector3>();
			var triangles = new List<int>();

			float angleSpan = settings.maxAngle - settings.minAngle;
			float loopEndAt = settings.maxAngle - settings.anglePerEdge;
			float angle = settings.minAngle;
			// Example: min 0, max 100, step 30 gives loopEndAt 70, so segments 0-30, 30-60 and
			// 60-90 are built and the loop stops with angle at 90.
			for(;angle <= loopEndAt;angle += settings.anglePerEdge) {
				float angleStart = angle;
				float angleEnd = angle + settings.anglePerEdge;
				
				ZS_Vector2 posStart = ZS_Utilities.VectorFromAngleDeg(angleStart) * settings.radius;
				ZS_Vector2 posEnd = ZS_Utilities.VectorFromAngleDeg(angleEnd) * settings.radius;

				// Each segment adds bottom and top vertices at the start angle, then top and
				// bottom at the end angle, joined as triangles (0,1,2) and (2,3,0).
				int vertIndex = vertices.Count;
				vertices.Add(new Vector3(posStart.x, 0, posStart.y));
				vertices.Add(new Vector3(posStart.x, settings.height, posStart.y));
				vertices.Add(new Vector3(posEnd.x, settings.height, posEnd.y));
				vertices.Add(new Vector3(posEnd.x, 0, posEnd.y));
				
				triangles.Add(vertIndex);
				triangles.Add(vertIndex + 1);
				triangles.Add(vertIndex + 2);
				triangles.Add(vertIndex + 2);
				triangles.Add(vertIndex + 3);
				triangles.Add(vertIndex);
			}

			// Covers the remainder, such as 90-100 in the example above. With min 0, max 90 and
			// step 30, angle ends at exactly 90 and no extra segment is added.
			if(angle != settings.maxAngle) {
				float angleStart = angle;
				float angleEnd = settings.maxAngle;
				
				ZS_Vector2 posStart = ZS_Utilities.VectorFromAngleDeg(angleStart) * settings.radius;
				ZS_Vector2 posEnd = ZS_Utilities.VectorFromAngleDeg(angleEnd) * settings.radius;

				int vertIndex = vertices.Count;
				vertices.Add(new Vector3(posStart.x, 0, posStart.y));
				vertices.Add(new Vector3(posStart.x, settings.height, posStart.y));
				vertices.Add(new Vector3(posEnd.x, settings.height, posEnd.y));
				vertices.Add(new Vector3(posEnd.x, 0, posEnd.y));
				
				triangles.Add(vertIndex);
				triangles.Add(vertIndex + 1);
				triangles.Add(vertIndex + 2);
				triangles.Add(vertIndex + 2);
				triangles.Add(vertIndex + 3);
				triangles.Add(vertIndex);
			}

			// The first cap runs from the minAngle edge to the centre axis. The second lists the
			// centre first, which reverses its vertex order relative to the first.
			if(angleSpan < 360f) {
				{
					ZS_Vector2 vec = ZS_Utilities.VectorFromAngleDeg(settings.minAngle) * settings.radius;
					int vertIndex = vertices.Count;
					vertices.Add(new Vector3(vec.x, settings.height, vec.y));
					vertices.Add(new Vector3(vec.x, 0, vec.y));
					vertices.Add(new Vector3(0, 0, 0));
					vertices.Add(new Vector3(0, settings.height, 0));
					
					triangles.Add(vertIndex);
					triangles.Add(vertIndex + 1);
					triangles.Add(vertIndex + 2);
					triangles.Add(vertIndex + 2);
					triangles.Add(vertIndex + 3);
					triangles.Add(vertIndex);
				}

				{
					ZS_Vector2 vec = ZS_Utilities.VectorFromAngleDeg(settings.maxAngle) * settings.radius;
					int vertIndex = vertices.Count;
					vertices.Add(new Vector3(0, settings.height, 0));
					vertices.Add(new Vector3(0, 0, 0));
					vertices.Add(new Vector3(vec.x, 0, vec.y));
					vertices.Add(new Vector3(vec.x, settings.height, vec.y));
					
					triangles.Add(vertIndex);
					triangles.Add(vertIndex + 1);
					triangles.Add(vertIndex + 2);
					triangles.Add(vertIndex + 2);
					triangles.Add(vertIndex + 3);
					triangles.Add(vertIndex);
				}
			}

			// Only positions and triangles are set; no normals or UVs are computed here.
			mesh.SetVertices(vertices);
			mesh.SetTriangles(triangles, 0);

			sValidMeshes[settings] = mesh;

			return mesh;
		}
	}
	
	public void SetConstraintParent(Transform parent, Vector3 translation, Vector3 rotation) {
		ParentConstraint.SetSource(0, new ConstraintSource {
			sourceTransform = parent,
			weight = 1f
		});

		ParentConstraint.SetTranslationOffset(0, translation);
		ParentConstraint.SetRotationOffset(0, rotation);
	}
}
