/*
 * Shows a floating tag with a remote player's name and avatar above that player's character. Start
 * hides the parts and then matches the parent ZS_PlayerControl against each connected player's
 * control. For a remote match it fills in the details, shows the parts and centres them a frame
 * later. For the local player, or when nothing matches, the tag stays hidden. While enabled, the
 * tag listens for avatar-loaded callbacks and swaps in the sprite once the matching player's
 * avatar arrives.
 */
using System.Collections;
using UnityEngine;

public class ZS_PlayerNameTag : ZS_MonoBehaviour, IOnAvatarLoaded, GlobalCallbackSystem.GlobalCallbackInterface, GlobalCallbackSystem.LocalCallbackInterface, GlobalCallbackSystem.CallbackInterface
{
	protected IEnumerator Start()
	{
		// The tag starts hidden so that nothing shows for the local player or for an unmatched
		// control.
		this.EnableAll(false);
		ZS_PlayerControl componentInParent = base.GetComponentInParent<ZS_PlayerControl>();
		if (componentInParent != null)
		{
			foreach (ZS_GameManagerClient.ConnectedPlayer connectedPlayer in SingletonBase<ZS_GameManagerClient>.Instance.GetConnectedPlayers())
			{
				ZS_ConnectedPlayerObject player = connectedPlayer.connectedPlayer.player;
				if (player.control == componentInParent)
				{
					if (!player.PlayerIdentity.IsCurrent)
					{
						this.playerIdentity = player.PlayerIdentity;
						this.SetDetails(player.PlayerName, player.GetPlayerOnlinePreview());
						// Waits one frame so the bounds that Centre measures are read after the
						// new text and sprite have been applied and their objects re-enabled.
						yield return null;
						this.Centre();
					}
					// The loop stops at the first matching control, whether that player is local
					// or remote.
					break;
				}
			}
		}
		yield break;
	}

	protected void OnEnable()
	{
		GlobalCallbackSystem.RegisterCallback<IOnAvatarLoaded>(this);
	}

	protected void OnDisable()
	{
		GlobalCallbackSystem.UnregisterCallback<IOnAvatarLoaded>(this);
	}

	private void SetDetails(string name, Sprite playerPreview)
	{
		this.playerName.text = name;
		this.preview.sprite = playerPreview;
		this.EnableAll(true);
	}

	[ContextMenu("Centre")]
	private void Centre()
	{
		base.transform.localPosition = new Vector3(0f, this.height, 0f);
		Transform previewTransform = this.preview.transform;
		Transform nameTransform = this.playerNameRenderer.transform;
		Bounds nameBounds = this.playerNameRenderer.bounds;
		Bounds previewBounds = this.preview.bounds;
		float nameWidth = nameBounds.size.x;
		float previewWidth = previewBounds.size.x;
		// The preview is placed by its centre and the name by where its span begins. For example,
		// with name width 2, preview width 0.5 and gap 0.1, halfWidth is 1.3, the preview sits at
		// -1.05 and the name at -0.7.
		float halfWidth = (nameWidth + previewWidth + this.gap) * 0.5f;
		previewTransform.localPosition = new Vector3(-halfWidth + previewWidth * 0.5f, 0f, 0f);
		nameTransform.localPosition = new Vector3(-halfWidth + previewWidth + this.gap, 0f, 0f);
	}

	private void EnableAll(bool shouldEnable)
	{
		this.preview.gameObject.SetActive(shouldEnable);
		this.playerName.gameObject.SetActive(shouldEnable);
		this.playerNameRenderer.gameObject.SetActive(shouldEnable);
	}

	void IOnAvatarLoaded.OnAvatarLoaded(PlayerIdentity player, Sprite sprite)
	{
		// Loads for other players are ignored. Until Start assigns a remote identity, the stored
		// value is kInvalidPlayerIdentity.
		if (this.playerIdentity != player)
		{
			return;
		}
		this.preview.sprite = sprite;
	}

	[SerializeField]
	private SpriteRenderer preview;

	[SerializeField]
	private TextMesh playerName;

	[SerializeField]
	private MeshRenderer playerNameRenderer;

	[SerializeField]
	private float height = 3f;

	[SerializeField]
	private float gap = 0.1f;

	/// <summary>
	/// Remains kInvalidPlayerIdentity for the local player's tag or when no connected player
	/// matches.
	/// </summary>
	private PlayerIdentity playerIdentity = PlayerIdentity.kInvalidPlayerIdentity;
}
