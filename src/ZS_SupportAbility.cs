/*
 * Shop item for a support ability: the ZS_IItem members return inspector values, and Quantity
 * tracks how many are held. Initialise sets the owning player and player control that subclasses
 * use in OnActivate.
 */
using UnityEngine;

public class ZS_SupportAbility : ZS_MonoBehaviour, ZS_IItem
{
	[SerializeField]
	private string itemName;
	[SerializeField]
	private string itemDescription;
	[SerializeField]
	private int itemPrice;
	[SerializeField]
	private Sprite itemPreviewFull;
	[SerializeField]
	private Sprite itemPreviewSolid;
	[SerializeField]
	private Sprite itemPreviewInactive;
	

	protected ZS_PlayerControl player;
	protected ZS_ConnectedPlayerObject owningPlayer;
	private int numberBought;
	

	public string ItemName()
	{
		return itemName;
	}
	public string ItemDescription()
	{
		return itemDescription;
	}
	public int ItemPrice()
	{
		return itemPrice;
	}
	public Sprite ItemPreviewFull()
	{
		return itemPreviewFull;
	}
	public Sprite ItemPreviewSolid()
	{
		return itemPreviewSolid;
	}
	internal Sprite ItemPreviewInactive()
	{
		return itemPreviewInactive;
	}
	
	public bool IsAvailable(ZS_PlayerControl activePlayer)
	{
		// Ignores the given player and always returns true.
		return true;
	}

	public int Quantity
	{
		get => numberBought;
		set => numberBought = value;
	}
	public void IncreaseQuantityBy(int increase)
	{
		// No bound is applied, so a negative increase lowers the count.
		numberBought += increase;
	}

	public void Initialise(ZS_ConnectedPlayerObject owningPlayer, ZS_PlayerControl player, int startingQuantity)
	{
		this.owningPlayer = owningPlayer;
		this.player = player;

		Quantity = startingQuantity;
	}
	

	public void Activate()
	{
		// The base OnActivate does nothing, and nothing in this class lowers Quantity.
		OnActivate();
	}
	protected virtual void OnActivate() {}
}
