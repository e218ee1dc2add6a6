/*
 * Keeps active only the parent Transform whose array position equals the selected model quality,
 * and deactivates every other one.
 */
using System;
using UnityEngine;

public class ZS_OnGraphicsChanged_ModelQuality : ZS_OnGraphicsChanged {
	#region Editor
	[Serializable]
	private class Quality : ZS_IndexedEnumArrayElement<ModelQualitySetting> {
		public Transform parent;
	}

	[Serializable]
	private class QualityArray : ZS_IndexedEnumArray<ModelQualitySetting, Quality> {
	}

	[SerializeField]
	private QualityArray modelQualities = new QualityArray();

	protected override void OnValidate() {
		base.OnValidate();

		modelQualities.Validate();
	}

	#endregion

	public override void OnGraphicsOptionsChanged(GraphicsSettings before, GraphicsSettings after) {
		base.OnGraphicsOptionsChanged(before, after);

		for (int i = 0; i < modelQualities.Length; ++i) {
			var quality = modelQualities[i];

			// Compares the loop index with the enum's integer value, so element order must follow
			// the enum. With value 2 only element 2 stays active, and an out-of-range value
			// deactivates them all.
			if ((int)after.modelQuality == i) {
				quality.parent.gameObject.SetActive(true);
			} else {
				quality.parent.gameObject.SetActive(false);
			}
		}
	}
}
