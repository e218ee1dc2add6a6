/*
 * Sets up a preview of a player body once per body: it builds the body, hands the created
 * positioner to the item selector as its gun holder, and moves the preview up to a local height of
 * 1000.
 */
using UnityEngine;

public class ZS_CharacterPreview : MonoBehaviour
{
	public ZS_ItemSelector ItemSelection
	{
		get
		{
			return this.itemSelector;
		}
	}

	public Transform RotationTransform
	{
		get
		{
			return this.rotationTransform;
		}
	}

	public void Initialise(ZS_PlayerBodyInfo bodyInfo)
	{
		// Calling again with the same body does nothing, so the body is not built twice.
		if (this.initialised && this.bodyInfo == bodyInfo)
		{
			return;
		}
		this.initialised = true;
		this.bodyInfo = bodyInfo;
		Transform positoner;
		this.target.CreateBody(bodyInfo, out positoner);
		this.itemSelector.GunHolderTransform = positoner;
		Transform transform = base.transform;
		Vector3 localPosition = transform.localPosition;
		// Only the height changes; x and z are kept.
		localPosition = new Vector3(localPosition.x, 1000f, localPosition.z);
		transform.localPosition = localPosition;
	}

	[SerializeField]
	private ZS_ItemSelector itemSelector;

	[SerializeField]
	private ZS_CreatePlayerBody target;

	[SerializeField]
	private Transform rotationTransform;

	private ZS_PlayerBodyInfo bodyInfo;

	private bool initialised;
}
