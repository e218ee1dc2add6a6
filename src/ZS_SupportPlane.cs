/*
 * A support plane that spins its model around its local Y axis and, once activated, attacks
 * zombies for 10 seconds. Each frame of the attack it keeps or replaces its target and fires its
 * primary weapon with the trigger held down, so the weapon's own fire delay sets the rate of fire.
 */
using UnityEngine;
public class ZS_SupportPlane : ZS_MonoBehaviour
{
    [SerializeField] private float rotateSpeed = 10f;
    [SerializeField] private ZS_PlaneWeaponBase weaponPrimary;
    [SerializeField] private Transform planeTransform, planeYTransform;

    ZS_ConnectedPlayerObject owningPlayer;

    protected void Awake()
    {
    }

    protected void Update()
    {
        // Degrees per second scaled to one frame; at 10 per second and 60 frames that is about
        // 0.17 degrees.
        var rotateSpeed = this.rotateSpeed * Time.deltaTime;
        var localRot = planeYTransform.localEulerAngles;

        localRot.y += rotateSpeed;

        planeYTransform.localEulerAngles = localRot;
    }

    void FirePrimary(ZS_CharacterControl target)
    {
        // The plane's object is passed as owner, so the weapon fires for real only on the machine
        // whose player is current; with no player it fires only for show.
        weaponPrimary.Fire(owningPlayer, gameObject, ZS_EFaction.Human, planeTransform.position, target.TargetPoint, ZS_WeaponTrigger.TriggerState.Pressed);
    }

    /// <summary>
    /// The player is the one the plane fires for; the attack always lasts 10 seconds.
    /// </summary>
    public void Activate(ZS_ConnectedPlayerObject player)
    {
        owningPlayer = player;
        StartCoroutine(FiringSequence(10));
    }

    System.Collections.IEnumerator FiringSequence(float attackTime)
    {
        float startTime = Time.time;
        float endTime = startTime + attackTime;

        ZS_CharacterControl target = null;
        while (endTime > Time.time)
        {
            // A new target is chosen when there is none or the current one has no health left.
            if (target == null || target.Health.HealthPerc <= 0)
            {
                target = ZS_CharacterManager.GetClosestCharacter(ZS_EFaction.Zombie, planeTransform.position, false);
            }

            if (target != null)
            {
                FirePrimary(target);
            }

            // Yields one frame, so the loop runs once per frame until the time is up.
            yield return null;
        }
    }

    protected void OnDrawGizmosSelected()
    {
        if (planeTransform != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, planeTransform.position);
            Gizmos.DrawWireSphere(planeTransform.position, 0.5f);
        }
    }
}
