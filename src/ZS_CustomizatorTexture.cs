/*
 * A Texture element puts one of its materials into one material slot of a SkinnedMeshRenderer. The
 * serialized index is applied in Awake, and changing it in the editor sends that index to the
 * parent for every element with the same Id.
 */
using System;
using UnityEngine;

public class ZS_CustomizatorTexture : ZS_CustomizatorBase
{
	[SerializeField]
	private Material[] materials;

	[SerializeField]
	private SkinnedMeshRenderer renderer;

	[SerializeField]
	private int materialIndex;

	[SerializeField]
	private int index;

	protected override void Awake()
	{
		base.Awake();
		ChangeValue(index);
	}

	protected override void OnValidate()
	{
		base.OnValidate();
		ZS_CustomizatorParent componentInParent = GetComponentInParent<ZS_CustomizatorParent>();
		if (componentInParent != null)
		{
			componentInParent.ChangeValue(Id, index);
		}
	}

	public override ZS_CustomizatorParent.Type GetCustomType()
	{
		return ZS_CustomizatorParent.Type.Texture;
	}

	public override int GetValue()
	{
		return index;
	}

	public override void ChangeValue(int value)
	{
		index = value;
		// The materials array is read, changed and assigned back as a whole, since changing an
		// element of the returned array alone does not update the renderer.
		Material[] currentMaterials = renderer.materials;
		currentMaterials[materialIndex] = materials[index];
		renderer.materials = currentMaterials;
		base.ChangeValue(value);
	}

	public void SetIndex(int value)
	{
		index = value;
	}

	public int MaxTextures => materials.Length - 1;
}
