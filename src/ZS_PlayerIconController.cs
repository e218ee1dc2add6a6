/*
 * Shows one of two map icons for a character and hides both when it dies: the local icon when this
 * client owns the character, otherwise the other-player icon tinted with that player's colour. If
 * no character is found among the parents, both icons stay hidden.
 */
using UnityEngine;

public class ZS_PlayerIconController : ZS_MonoBehaviour, ZS_IOnCharacterDied
{
	[SerializeField]
	private SpriteRenderer localPlayer, otherPlayer;

	protected void Start()
	{
		DisableIcons();

		ZS_CharacterControl character = GetComponentInParent<ZS_CharacterControl>();
		if(character != null)
		{
			if(character.Owner.IsCurrent)
			{
				localPlayer.gameObject.SetActive(true);
			}
			else
			{
				otherPlayer.gameObject.SetActive(true);

				// The tint stays at its default when the game manager has no player for the owner.
				var player = SingletonBase<ZS_GameManagerClient>.Instance.GetPlayer(character.OwningPlayer);
				if(player != null)
				{
					otherPlayer.color = player.connectedPlayer.PlayerColour;
				}
			}

			character.callback_OnCharacterDied.Register(this);
		}
	}

	protected override void OnValidate()
	{
		base.OnValidate();
	}

	private void DisableIcons()
	{
		localPlayer.gameObject.SetActive(false);
		otherPlayer.gameObject.SetActive(false);
	}

	void ZS_IOnCharacterDied.OnCharacterDied(ZS_CharacterControl character, ZS_Vector3 direction, EDamageType damageType, DeathCircumstance death)
	{
		DisableIcons();
	}
}
