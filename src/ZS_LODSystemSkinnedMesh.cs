/*
 * Variant where one SkinnedMeshRenderer both renders and holds the mesh. Applying a mesh also
 * forces matrix recalculation on every render.
 */
using UnityEngine;

[RequireComponent(typeof(SkinnedMeshRenderer))]
public class ZS_LODSystemSkinnedMesh : ZS_LODSystem<SkinnedMeshRenderer, SkinnedMeshRenderer> {
	protected override Mesh GetOriginalMesh(SkinnedMeshRenderer thisMesh) {
		return thisMesh.sharedMesh;
	}

	protected override void SetMesh(SkinnedMeshRenderer thisMesh, Mesh targetMesh) {
		thisMesh.forceMatrixRecalculationPerRender	= true;
		thisMesh.sharedMesh							= targetMesh;
	}
}
