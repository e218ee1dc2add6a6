/*
 * Applies one bundled material, once in Awake, to the renderer of the LOD system on the same
 * GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_LODSystem))]
public class ZS_MaterialSystem : ZS_MonoBehaviour {
	#region Editor
	[SerializeField, HideInInspector]
	private CachedComponent<ZS_LODSystem>	lodSystem;
	[SerializeField]
	private BundledObject_Material	material;
	private ZS_LODSystem LODSystem { get { return lodSystem.GetComponent; } }

	public ZS_MaterialSystem() : base() {
		// Built in the constructor so the cached lookup exists before Awake calls Load.
		lodSystem = new CachedComponent<ZS_LODSystem>(this, ESourceOfCachedComponent.GetComponentThroughThis);
	}

	protected void Awake() {
		Load();
	}

	protected override void OnBuildRestore() {
		base.OnBuildRestore();
	}
	protected override void OnBuildSave() {
		base.OnBuildSave();
	}

	#endregion

	private void Load() {
		LODSystem.SetMaterial(material.Object);
	}
}
