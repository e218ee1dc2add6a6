/*
 * Mesh-filter variant: the original mesh is read from sharedMesh, while switched meshes are
 * assigned through MeshFilter.mesh.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class ZS_LODSystemMeshFilter : ZS_LODSystem<MeshRenderer, MeshFilter> {
	protected override Mesh GetOriginalMesh(MeshFilter thisMesh) {
		return thisMesh.sharedMesh;
	}

	protected override void SetMesh(MeshFilter thisMesh, Mesh targetMesh) {
		thisMesh.mesh = targetMesh;
	}
}
