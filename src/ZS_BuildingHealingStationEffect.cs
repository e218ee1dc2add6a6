/*
 * On the host, each physics step heals every living player below full health who is within
 * healingRadius of this object, by healingPerSecond times the step time. The same radius sizes the
 * optional projector and the gizmo sphere drawn when the object is selected.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_BuildingHealingStationEffect : ZS_MonoBehaviour
{
    [SerializeField]
    private DatabaseValueFloat healingRadius;
    [SerializeField]
    private DatabaseValueFloat healingPerSecond;
    [SerializeField]
    private Projector effectProjector;

    protected void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1f, 1f, 1f, 0.25f);
        Gizmos.DrawSphere(transform.position, healingRadius);
    }

    protected void Awake()
    {
        // Populate
        if (effectProjector != null)
        {
            // A projector's orthographicSize is half its height, so the radius maps onto it
            // directly.
            effectProjector.orthographicSize = healingRadius;
        }
    }

    protected void FixedUpdate()
    {
        // Healing runs only on the host; on every other machine this returns at once.
        if (!PlatformIntegrationBase.Matchmaking.AreWeHost)
        {
            return;
        }

        // Null checkes
        if (SingletonBase<ZS_PlayerManagerClient>.Instance == null)
        {
            return;
        }
        List<ZS_PlayerControl> players = SingletonBase<ZS_PlayerManagerClient>.Instance.Player;
        if (players.Count <= 0)
        {
            return;
        }

        // Values
        Vector3 position = transform.position;

        // Healing
        foreach (ZS_PlayerControl player in players)
        {
            ZS_Health playerHealth = player.Health;

            // Dead or full health check
            if (playerHealth.IsDead || playerHealth.HealthPerc >= 1)
            {
                continue;
            }

            // distance
            Vector3 difference = player.transform.position - position;
            // Distance is measured in full 3D, so height counts. With radius 5, a player 3 units
            // across and 4 up is exactly 5 away and is healed.
            if (difference.magnitude > healingRadius)
            {
                continue;
            }

            // Inside FixedUpdate, Time.deltaTime gives the fixed step, so 10 per second with a
            // 0.02 step heals 0.2 per step.
            playerHealth.Heal(healingPerSecond * Time.deltaTime);
        }
    }
}
