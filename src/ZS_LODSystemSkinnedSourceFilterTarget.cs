/*
 * Variant that takes its renderer from a SkinnedMeshRenderer but writes switched meshes into a
 * MeshFilter on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(SkinnedMeshRenderer))]
public class ZS_LODSystemSkinnedSourceFilterTarget : ZS_LODSystem<SkinnedMeshRenderer, MeshFilter> {
	protected override Mesh GetOriginalMesh(MeshFilter thisMesh) {
		return thisMesh.sharedMesh;
	}

	protected override void SetMesh(MeshFilter thisMesh, Mesh targetMesh) {
		thisMesh.mesh = targetMesh;
	}
}
