/*
 * Plays a five-second dissolve on request. StartDissolve swaps in the dissolve material matching
 * the current index, records the start time and registers with ExternalUpdate. Each external
 * update then writes an eased cutoff into the renderer's property block, and the callback is
 * removed on the first update after dissolving is off. OnEnable resets the dissolve state.
 */
using UnityEngine;

public class ZS_MaterialSystemCollectionDissolve : ZS_MaterialSystemCollection, IOnExternalUpdate, ZS_IDissolve {
	#region Editor
	/// <summary>
	/// Reads the renderer's property block on construction and writes it back on Dispose, so edits
	/// take effect only at the end of a using block.
	/// </summary>
	public struct MaterialBlock : System.IDisposable {
		private CachedValue<MaterialPropertyBlock> value;
		private Renderer renderer;

		public MaterialBlock(Renderer renderer) {
			this.renderer	= renderer;
			this.value	= default;
			this.value.OnEnter();
			renderer.GetPropertyBlock(this.value.Value);
		}

		void System.IDisposable.Dispose() {
			renderer.SetPropertyBlock(value.Value);
			value.OnExit();
		}

		public void SetFloat(int id, float val) {
			value.Value.SetFloat(id, val);
		}

		public void SetFloat(string id, float val) {
			value.Value.SetFloat(id, val);
		}
	}

	[SerializeField]
	private BundledObject_Material[] dissolveMaterials;
	[SerializeField]
	private ExternalUpdate externalUpdate;

	#endregion
	private bool isDissolving;
	private float startDissolveTime;
	const float kDissolveTime = 5;

	protected override void OnValidate() {
		base.OnValidate();

		if(externalUpdate == null) {
			externalUpdate = GetOrAddComponent<ExternalUpdate>();
		}
	}

	protected override void OnEnable() {
		base.OnEnable();

		isDissolving = false;
		startDissolveTime = 0;
	}

	void IOnExternalUpdate.OnExternalUpdate() {
		if (isDissolving) {
			float percentage = UnityUtilities.CalculatePercentage(Time.time - startDissolveTime, 0, kDissolveTime);

			using (var mat = new MaterialBlock(LODSystem.GetRenderer())) {
				// Ease-out curve: progress 0 gives 0, 0.5 gives 1 - 0.5^5 = 0.96875, and 1 gives
				// 1.
				float cutoff = 1.0f - (Mathf.Pow((1.0f - percentage), 5));
				mat.SetFloat("_cutoff", cutoff);
			}
		} else {
			externalUpdate.SetCallback(this, false);
		}
	}

	protected override void OnBuildSave() {
		base.OnBuildSave();

		foreach (var mat in dissolveMaterials) {
		}
	}

	void ZS_IDissolve.StartDissolve() {
		isDissolving = true;
		startDissolveTime = Time.time;

		// Clamped so that having fewer dissolve materials than regular ones still resolves: index
		// 3 with two dissolve materials uses element 1.
		int index = Mathf.Clamp(materialIndex, 0, dissolveMaterials.Length - 1);
		var material = dissolveMaterials[index];
		LODSystem.SetMaterial(material.Object);

		externalUpdate.SetCallback(this, true);
	}

	protected override void OnBuildRestore() {
		base.OnBuildRestore();

		foreach (var mat in dissolveMaterials) {
		}
	}
}
