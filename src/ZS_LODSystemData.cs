/*
 * Switches a renderer's mesh among three detail levels by camera distance. Awake fills seven slots
 * from the bundled meshes and puts the nearest available mesh into each empty slot. A graphics
 * change then maps the model quality onto three consecutive slots as lod0 to lod2. Each time a
 * camera renders the object, one of those three is picked by distance against the LOD group.
 * Subclasses supply the renderer and the way a mesh is applied, through SetMesh.
 */
using System;
using UnityEngine;

public abstract class ZS_LODSystemData : ZS_LODSystem {
	#region Editor
	private enum ELODState { LOD0, LOD1, LOD2, Cull, }
	const int kLods = 7;

	[SerializeField]
	private ZS_LODGroup lodGroup;
	[SerializeField]
	protected bool isRoot						= true;

	protected string mesh_path_01;
	protected string mesh_path_02;
	protected string mesh_path_03;
	protected string mesh_path_04;
	protected string mesh_path_05;
	protected string mesh_path_06;
	protected string mesh_path_07;
	[SerializeField]
	private BundledObject_Mesh bundledMesh_01;
	[SerializeField]
	private BundledObject_Mesh bundledMesh_02;
	[SerializeField]
	private BundledObject_Mesh bundledMesh_03;
	[SerializeField]
	private BundledObject_Mesh bundledMesh_04;
	[SerializeField]
	private BundledObject_Mesh bundledMesh_05;
	[SerializeField]
	private BundledObject_Mesh bundledMesh_06;
	[SerializeField]
	private BundledObject_Mesh bundledMesh_07;

	/// <summary>
	/// Slot i holds the mesh resolved from the bundle that GetBundle returns for i.
	/// </summary>
	private StackArray_7<Mesh> meshes;

	private Mesh lod0;
	private Mesh lod1;
	private Mesh lod2;
	/// <summary>
	/// Last mesh passed to SetMesh; SetCurrentMesh compares against it to skip repeat assignments.
	/// </summary>
	private Mesh currentMesh;

	protected abstract void SetMesh(Mesh mesh);

	protected virtual void Awake() {
		meshes = default;
		for (int i = 0; i < kLods; ++i) {
			meshes[i] = GetLOD(i);
		}
	}

	protected void OnDrawGizmosSelected() {
		if(Camera.current == null || lodGroup == null) {
			return;
		}
		var state = GetLODState(lodGroup, Camera.current, transform);
		var bounds = GetRenderer().bounds;
		var center = bounds.center;
		var radius = bounds.extents.magnitude;
		switch (state) {
			case ELODState.LOD0:
				Gizmos.color = new Color(0, 1, 0, 0.1f);
				break;
			case ELODState.LOD1:
				Gizmos.color = new Color(1, 1, 0, 0.1f);
				break;
			case ELODState.LOD2:
				Gizmos.color = new Color(1, 0, 0, 0.1f);
				break;
			case ELODState.Cull:
				Gizmos.color = new Color(0, 0, 0, 0.1f);
				break;
			default:
				throw new ArgumentOutOfRangeException(string.Format("Given enum is not dealt with {0}", state));
		}
		Gizmos.DrawSphere(center, radius);
	}
	protected void OnWillRenderObject() {
		var cam = Camera.current;
		// Runs only in play mode, so the editor keeps the serialized mesh. Unity calls this once
		// for each camera about to render the object.
		if(cam == null || Application.isPlaying == false) {
			return;
		}

		var state = GetLODState(lodGroup, cam, transform);
		switch (state) {
			case ELODState.LOD0:
				SetCurrentMesh(lod0);
				break;
			case ELODState.LOD1:
				SetCurrentMesh(lod1);
				break;
			case ELODState.LOD2:
			// Beyond the cull distance the lowest-detail mesh is still set; nothing here disables
			// the renderer.
			case ELODState.Cull:
				SetCurrentMesh(lod2);
				break;
			default:
				throw new ArgumentOutOfRangeException(string.Format("Given enum is not dealt with {0}", state));
		}
	}

	protected virtual Mesh ProcessMesh(Mesh mesh) {
		return mesh;
	}

	protected override void OnValidate() {
		base.OnValidate();

		// Clears MustBeBundled on the seventh bundle whenever the component is validated, and
		// again before a build save.
		if (bundledMesh_07.MustBeBundled) {
			bundledMesh_07.MustBeBundled = false;
		}
	}

	protected override void OnBuildSave() {
		base.OnBuildSave();

		if (bundledMesh_07.MustBeBundled) {
			bundledMesh_07.MustBeBundled = false;
		}
	}

	protected override void OnBuildRestore() {
		base.OnBuildRestore();
	}

	#endregion

	public override void OnGraphicsOptionsChanged(GraphicsSettings before, GraphicsSettings after) {
		base.OnGraphicsOptionsChanged(before, after);

		switch (after.modelQuality) {
			case ModelQualitySetting.Ultra:
			case ModelQualitySetting.High:
			case ModelQualitySetting.Medium:
			case ModelQualitySetting.Low:
			case ModelQualitySetting.VeryLow:
				// Enum values 0 to 4 keep the indexes within 0 to 6. Value 0 takes slots 4, 5 and
				// 6, and value 4 takes slots 0, 1 and 2, so a higher value selects earlier
				// bundles.
				int i = (int)after.modelQuality;
				lod0 = meshes[4 - i];
				lod1 = meshes[5 - i];
				lod2 = meshes[6 - i];
				break;
			default:
				throw new ArgumentOutOfRangeException(string.Format("Unkown enum {0}", after.modelQuality));
		}
	}

	private void SetCurrentMesh(Mesh mesh) {
		if(currentMesh != mesh) {
			SetMesh(currentMesh = mesh);
		}
	}

	protected BundledObject_Mesh GetBundle(int index) {
		switch (index) {
			case 0: return bundledMesh_01;
			case 1: return bundledMesh_02;
			case 2: return bundledMesh_03;
			case 3: return bundledMesh_04;
			case 4: return bundledMesh_05;
			case 5: return bundledMesh_06;
			case 6: return bundledMesh_07;
			default:
				throw new ArgumentOutOfRangeException(index.ToString());
		}
	}

	protected Mesh GetLODInternal(int index) {
		var bundle = GetBundle(index);
		return bundle?.Object;
	}

	/// <summary>
	/// Searches downward from index, then upward. With only slots 0 and 3 filled, index 2 resolves
	/// to slot 0 and index 5 to slot 3. With only slot 6 filled, every index resolves to it. With
	/// all slots empty it logs an error and returns null.
	/// </summary>
	private Mesh GetLOD(int index) {
		for(int i = index; i >= 0; --i) {
			if (GetLODInternal(i) != null) {
				return GetLODInternal(i);
			}
		}

		for(int i = index + 1; i < kLods; ++i) {
			if(GetLODInternal(i) != null) {
				return GetLODInternal(i);
			}
		}
		Debug.LogError(string.Format("Failed to find a valid bundled mesh at index {0} on {1}", index, this.GetFullName()));
		return null;
	}

	private static ELODState GetLODState(ZS_LODGroup lodGroup, Camera camera, Transform transform) {
		float distanceToCam = (camera.transform.position - transform.position).magnitude;
		// Thresholds are checked from the farthest down, using strict comparisons. With 10, 20 and
		// 50, a distance of 20 is LOD1, 35 is LOD2 and 60 is Cull.
		if(distanceToCam > lodGroup.lodcull_distance) {
			return ELODState.Cull;
		}

		if(distanceToCam > lodGroup.lod2_distance) {
			return ELODState.LOD2;
		}

		if(distanceToCam > lodGroup.lod1_distance) {
			return ELODState.LOD1;
		}
		return ELODState.LOD0;
	}
}
