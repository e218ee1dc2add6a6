using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dims the slot left and lights the slot equipped, only for the local player's own item changes.
/// </summary>
[System.Obsolete]
public class ZS_EquippedItemsUI : ZS_UIElementBase, ZS_IOnItemEquippedChanged
{
	// Constants.
	private const float kInactiveAlpha = 0.125f;

	// All the items this currently holds.
	[SerializeField]
	private Image[] itemList;

	// On awake we are going to turn all our images off.
	protected void Awake()
	{
		// Deactivate everything by default.
		foreach(Image image in itemList)
		{
			// All slots start fully hidden; only slot 0 is shown on Start, and slots become dimmed
			// rather than hidden once changed away from.
			ChangeAlpha(image, 0.0f);
		}
	}

	// On start turn on the default image.
	protected void Start()
	{
		ChangeAlpha(itemList[0], 1.0f);
	}

	// Register to the item slot changed event.
	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<ZS_IOnItemEquippedChanged>(this);
	}

	// When we are removed we should unregister our callback.
	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<ZS_IOnItemEquippedChanged>(this);
	}

	// On item changed simply activate one and deactivate the other.
	public void OnItemEquippedChanged(ZS_ItemSelector owner, ZS_ItemSelector.WeaponSlot itemIndexFrom, ZS_Holdableitem itemFrom,
		ZS_ItemSelector.WeaponSlot itemIndexTo, ZS_Holdableitem itemTo)
	{
		ZS_PlayerControl player = ZS_PlayerManagerClient.GetPlayer(0);
		// Events from other players' selectors are ignored.
		if(player == null || owner.gameObject != player.gameObject)
			return;

		// The slot enum is used as an index into itemList, so the array must hold an image for
		// every slot value in order.
		ChangeAlpha(itemList[(int)itemIndexFrom], kInactiveAlpha);
		ChangeAlpha(itemList[(int)itemIndexTo], 1.0f);
	}

	// Helper to make a change easier.
	private void ChangeAlpha(Image image, float alpha)
	{
		Color col = image.color;
		col.a = alpha;
		image.color = col;
	}
}
