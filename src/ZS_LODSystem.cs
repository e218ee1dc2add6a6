/*
 * Base for components that expose a renderer for material access and offer two editor context-menu
 * actions, each forwarding to a virtual hook that does nothing by default.
 */
using UnityEngine;

public abstract class ZS_LODSystem : ZS_OnGraphicsChanged {
	public void SetMaterial(Material material) {
		GetRenderer().material = material;
	}

	public Material GetMaterial() {
		var renderer = GetRenderer();
		if(renderer == null) {
			DebugWrapper.LogException("null renderer on", this);
			return null;
		}
		// Renderer.material returns an instance owned by this renderer, created from the shared
		// material on first access.
		return renderer.material;
	}
	public abstract Renderer GetRenderer();

	[ContextMenu("FixSimplygonPaths")]
	protected void FixSimplygonPaths() {
		FixSimplygonPathsInternal();
	}

	protected virtual void FixSimplygonPathsInternal() { }

	[ContextMenu("UpgradeMesh")]
	protected void UpgradeMesh() {
		UpgradeMeshInternal();
	}

	protected virtual void UpgradeMeshInternal() { }
}
