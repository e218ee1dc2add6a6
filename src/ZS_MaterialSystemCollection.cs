/*
 * On every enable, applies a randomly chosen material from the array through the LOD system on the
 * same GameObject.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(ZS_LODSystem))]
public class ZS_MaterialSystemCollection : ZS_MonoBehaviour {
	#region Editor
	[SerializeField, HideInInspector]
	private CachedComponent<ZS_LODSystem>	lodSystem;
	[SerializeField]
	protected BundledObject_Material[]	materials;
	/// <summary>
	/// Index of the material last applied in OnEnable; ZS_MaterialSystemCollectionDissolve reads it
	/// to choose the matching dissolve material.
	/// </summary>
	protected int materialIndex;
	protected ZS_LODSystem LODSystem { get { return lodSystem.GetComponent; } }

	public ZS_MaterialSystemCollection() : base() {
		lodSystem = new CachedComponent<ZS_LODSystem>(this, ESourceOfCachedComponent.GetComponentThroughThis);
	}

	protected virtual void OnEnable() {
		// The chosen index must be below materials.Length for the lookup on the next line.
		materialIndex = RandWrapper.RandomExclusive(0, materials.Length);
		LODSystem.SetMaterial(materials[materialIndex].Object);
	}

	protected override void OnBuildSave() {
		base.OnBuildSave();

		foreach (var mat in materials) {
		}
	}

	protected override void OnBuildRestore() {
		base.OnBuildRestore();

		foreach (var mat in materials) {
		}
	}

	#endregion
}
