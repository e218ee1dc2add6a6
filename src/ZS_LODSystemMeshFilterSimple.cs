/*
 * Minimal LOD system that only caches the Renderer on this GameObject, giving material access
 * without any distance-based mesh switching.
 */
using UnityEngine;

public class ZS_LODSystemMeshFilterSimple : ZS_LODSystem {
	#region Editor
	[SerializeField, HideInInspector]
	private CachedComponent<Renderer>	renderer;
	public Renderer Renderer { get { return renderer.GetComponent; } }

	public ZS_LODSystemMeshFilterSimple() : base() {
		renderer = new CachedComponent<Renderer>(this, ESourceOfCachedComponent.GetComponentThroughThis);
	}

	#endregion
	public override Renderer GetRenderer() {
		return Renderer;
	}
}
