/*
 * Lets a player occupy a turret building and keeps its aim and trigger in step across the network.
 * EnterTurret passes entry to the player control, while AttachPlayer and DetachPlayer seat and
 * release the occupant: they reparent it, switch its physics and show or hide the laser and light.
 * On each network tick the aim target is sent only when it has changed, and only while the turret
 * is empty or held by the local player. Trigger changes are sent reliably, and incoming messages
 * drive Fire and LookAt. Damage taken by the turret is passed on to the occupant. Death or sale
 * fires the one-shot force-detach callback.
 */
using UnityEngine;
using UnityEngine.Events;

public class ZS_BuildingUsableTurret : ZS_BuildingTurret
{
    [SerializeField]
    private Transform playerAttachPoint;

    [SerializeField]
    private Transform laserTransform;
    [SerializeField]
    private Transform lightTransform;

    /// <summary>
    /// The current occupant, or null when the turret is empty; EnterTurret and ExitTurret use it as
    /// their gate.
    /// </summary>
    private ZS_PlayerControl player;
    public ZS_PlayerControl Player
    {
        get { return player; }
    }

    /// <summary>
    /// Parent the occupant's transform had before it was attached; DetachPlayer restores it.
    /// </summary>
    private Transform playerLastParent;
    /// <summary>
    /// One-shot callback: ForceDetach clears it after invoking it, so it has to be assigned again
    /// for each occupancy.
    /// </summary>
    private System.Action<ZS_BuildingUsableTurret> onForceDetach;
    public System.Action<ZS_BuildingUsableTurret> OnForceDetach
    {
        set { onForceDetach = value; }
    }

    /// <summary>
    /// Last aim target sent over the network, used to skip ticks where the aim has not moved.
    /// </summary>
    private ZS_Vector3 lastLookAt;
    /// <summary>
    /// Laser and light preferences, on by default and kept between occupants; the objects
    /// themselves are only shown while someone is seated and the preference is on.
    /// </summary>
    private bool isLaserActive = true;
    private bool isLightActive = true;

    #region Audio
    [SerializeField]
    private ZS_AudioController enterAudioController;
    [SerializeField]
    private AudioCollection enterAudioCollection;
    #endregion

    protected override void OnInstantiate()
    {
        base.OnInstantiate();

        Interactible.OnInteract
            .AddListener(PlayerInteracted);

        // Laser and light start hidden because AttachPlayer is what turns them on.
        if (laserTransform != null)
        {
            laserTransform.gameObject.SetActive(false);
        }
        if (lightTransform != null)
        {
            lightTransform.gameObject.SetActive(false);
        }

        // Add the messages
        this.Register<TriggerStateChangedMessage>(EInstancedGameMessages.Turret_TriggerStateChanged, this.OnMessage);
        this.Register<LookAtMessage>(EInstancedGameMessages.Turret_LookAt, this.OnMessage);

        this.NetworkTickUpdateRegister(this.NetworkTickUpdateCallback);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    private void NetworkTickUpdateCallback()
    {
        if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages)
        {
            // Send if nobody is in the turret or the player in it is the current one
            if (player == null || player.CharacterControl.Owner.IsCurrent)
            {
                Vector3 targetLookAt = this.TurretTargetPosition;
                // If an unreliable message is lost, remote turrets keep the old target until the
                // aim changes again, because lastLookAt has already been updated.
                if (lastLookAt != targetLookAt)
                {
                    lastLookAt = targetLookAt;

                    // Make a message and push it
                    LookAtMessage message = ObjectPoolingSystem.GetInstance<LookAtMessage>();
                    message.Set(lastLookAt);

                    this.SendNetworkMessage(message, true, EMessageReliability.Unreliable);
                }
            }
        }
    }

    protected override void BuildingDied()
    {
        base.BuildingDied();

        // Death ejects the occupant through the force-detach callback.
        ForceDetach();
    }

    // Usable turret functionality
    public void PlayerInteracted(ZS_PlayerControl playerInteracted)
    {
        this.EnterTurret(playerInteracted);
    }

    public void EnterTurret(ZS_PlayerControl playerControl)
    {
        // A turret that is already occupied ignores further entry requests.
        if (player != null)
            return;

        playerControl.EnterTurret(this);
    }

    public void ExitTurret()
    {
        if (player == null)
        {
            Debug.LogWarning("There is no player in on the given turret");
            return;
        }

        // Sends a Released trigger first so that a held trigger does not stay pressed once the
        // occupant leaves.
        Fire(player.CharacterControl.OwningPlayer, ZS_WeaponTrigger.TriggerState.Released, player.gameObject);
        player.ExitTurret(this);
    }

    public void ToggleLaser()
    {
        isLaserActive = !isLaserActive;
        if (laserTransform != null)
        {
            // Visibility changes right away, whether or not anyone is seated.
            laserTransform.gameObject.SetActive(isLaserActive);
        }
    }

    public void ToggleLight()
    {
        isLightActive = !isLightActive;
        if (lightTransform != null)
        {
            lightTransform.gameObject.SetActive(isLightActive);
        }
    }

    public void AttachPlayer(ZS_PlayerControl attachPlayer)
    {
        // audio stuff
        if (enterAudioController != null && enterAudioCollection != null)
        {
            enterAudioController.PlayOneShot(enterAudioCollection);
        }

        player = attachPlayer;

        // Disabling interaction stops a second player from entering. Physics is switched off
        // before reparenting so the character stays pinned at the attach point with zero local
        // offset and rotation.
        Interactible.enabled = false;
        playerLastParent = attachPlayer.transform.parent;
        attachPlayer.CharacterControl.EnablePhysics(false);
        attachPlayer.transform.SetParent(playerAttachPoint);
        attachPlayer.transform.localPosition = Vector3.zero;
        attachPlayer.transform.localRotation = Quaternion.identity;

        if (laserTransform && isLaserActive)
            laserTransform.gameObject.SetActive(true);

        if (lightTransform && isLightActive)
            lightTransform.gameObject.SetActive(true);
    }

    public void DetachPlayer(ZS_PlayerControl attachPlayer)
    {
        // audio stuff
        if (enterAudioController != null && enterAudioCollection != null)
        {
            enterAudioController.PlayOneShot(enterAudioCollection);
        }

        // Undoes AttachPlayer: interaction on, old parent back, physics on, then state cleared and
        // aim reset to its default.
        Interactible.enabled = true;
        attachPlayer.transform.SetParent(playerLastParent);
        attachPlayer.CharacterControl.EnablePhysics(true);
        playerLastParent = null;
        player = null;

        SetTurretTargetDefault();

        if (laserTransform)
            laserTransform.gameObject.SetActive(false);

        if (lightTransform)
            lightTransform.gameObject.SetActive(false);
    }

    protected override void OnSellBuilding()
    {
        base.OnSellBuilding();

        ForceDetach();
    }

    public void ForceDetach()
    {
        // Runs only when someone is seated and a callback is set. Clearing the callback makes a
        // second call, such as a sale after death, do nothing.
        if (player && onForceDetach != null)
        {
            onForceDetach(this);
            onForceDetach = null;
        }
    }

    protected override void OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        base.OnChangeHealth(player, targetHealth, isDead, direction, damage, healthFrom, healthTo, damageType, ownerObject, info);

        // Only health loss is forwarded, not healing. Here player is the attacker and this.player
        // is the occupant. For example, 100 to 70 with damage 30 makes the occupant take 30,
        // credited to the same attacker.
        if (healthFrom > healthTo)
        {
            if (this.player != null)
            {
                this.player.Health.TakeDamage(player, damage, direction, damageType, ownerObject, info.attackType, info.distribute);
            }
        }
    }

    #region Network Handling
    protected override void OnTriggerStateChanged(PlayerIdentity sendingIdentity, ZS_WeaponTrigger.TriggerState triggerState)
    {
        base.OnTriggerStateChanged(sendingIdentity, triggerState);

        // Send the message if need be
        if (PlatformIntegrationBase.Matchmaking.ShouldSendMessages
            && sendingIdentity.IsCurrent)
        {
            TriggerStateChangedMessage message = ObjectPoolingSystem.GetInstance<TriggerStateChangedMessage>();
            message.Set(triggerState);
            this.SendNetworkMessage(message, true, EMessageReliability.Reliable);
        }
    }

    private void OnMessage(PlayerIdentity sendingIdentity, TriggerStateChangedMessage message)
    {
        // Send the given events to the players, our targetLookAt will then be correctly set by having the trigger press applied to the local player
        if (player != null)
        {
            // With an occupant, the trigger is fired on their behalf; an empty turret fires with
            // no owning player or object.
            this.Fire(sendingIdentity, player.CharacterControl.OwningPlayer, message.TriggerState, player.gameObject);
        }
        else
        {
            this.Fire(sendingIdentity, null, message.TriggerState, null);
        }
    }

    private void OnMessage(LookAtMessage message)
    {
        this.LookAt(message.Target);
    }
    #endregion
}

/// <summary>
/// An angle with inclusive bounds. OnValidate repairs an inverted range and Clamp keeps the angle
/// inside it.
/// </summary>
[System.Serializable]
public struct RangeFloat
{
    public float angle;
    public float min;
    public float max;

    public RangeFloat(float angle, float min, float max)
    {
        this.angle = angle;
        this.min = min;
        this.max = max;
    }

    public void OnValidate()
    {
        // Inverted bounds collapse onto max; for example, min 30 and max 10 become 10 and 10.
        if (min > max)
        {
            min = max;
        }
    }

    public void Clamp()
    {
        // For example, with min -45 and max 45, an angle of 60 becomes 45 and -90 becomes -45.
        if (angle < min)
        {
            angle = min;
        }
        else if (angle > max)
        {
            angle = max;
        }
    }
}
