/*
 * Makes a zombie split into spawnCount zombies of type spawnZombie when it dies. The first fatal
 * health change stores the death circumstance and triggers the Rage animation instead of dying,
 * since Start turned off ControlDeath. Animator events drive the rest: scream_0 spawns a pooled
 * spawn helper at spawnCentre. scream_1 has the host place new zombies at the helper's positions,
 * pulled back before any blocking obstacle or building, register them with the wave system, and
 * then hand the stored circumstance to BeforeDeath. With spawnCount at zero, the listeners, health
 * callback and death override are never set up.
 */
using UnityEngine;

[RequireComponent(typeof(ZS_ZombieController))]
public class ZS_ZombieSplittingOnDeath : ZS_MonoBehaviour, ZS_IOnChangeHealth
{
    [SerializeField] [HideInInspector] [ReadOnly] [ParentComponent] private CachedComponent<ZS_ZombieController> zombieController;
    [SerializeField] private EZombieType spawnZombie;
    [SerializeField] private ZS_SoupexSpawnHelper spawnHelper;
    [SerializeField] private Transform spawnCentre;

    /// <summary>
    /// Spawned by Scream_0; Scream_1 reads spawn positions from it, and OnDisable kills it.
    /// </summary>
    private ZS_SoupexSpawnHelper spawnHelperInstance;
    /// <summary>
    /// Ensures repeated fatal hits during the rage animation trigger it only once; reset on every
    /// enable.
    /// </summary>
    private bool didStartAnimation;
    private DeathCircumstance deathCircumstance;

    [SerializeField]
    private int spawnCount = 1;

    private ZS_ZombieController ZombieController
    {
        get
        {
            return zombieController.GetComponent;
        }
    }

    private static AnimatorVariable kAnimatorVariable_rage = new AnimatorVariable("Rage");

    protected void Start()
    {
        if (spawnCount > 0)
        {
            ZS_GlobalPoolingSystem.EnsurePrefabs(spawnHelper, 2);

            ZS_ZombieController controller = ZombieController;
            controller.ControlDeath = false;

            AnimatorEvents events = controller.AnimatorEvents;
            events.ListenForEvent("scream_0", Scream_0);
            events.ListenForEvent("scream_1", Scream_1);
            events.ListenForEvent("scream_2", Scream_2);
        }
    }

    protected void OnEnable()
    {
        if (spawnCount > 0)
        {
            ZombieController.Health.OnHealthChanged.Register(this);
        }
        didStartAnimation = false;
    }

    protected void OnDisable()
    {
        if (spawnCount > 0)
        {
            ZombieController.Health.OnHealthChanged.Unregister(this);
        }

        if (spawnHelperInstance != null)
        {
            spawnHelperInstance.Kill();
        }
    }

    private void Scream_0()
    {
        spawnHelperInstance = ZS_GlobalPoolingSystem.SpawnPrefab(spawnHelper, spawnCentre.position);
        spawnHelperInstance.Perform(2f);
    }

    private void Scream_1()
    {
        // Only the host spawns zombies; every copy still reaches BeforeDeath below.
        if (PlatformIntegrationBase.Matchmaking.AreWeHost && spawnCount > 0)
        {
            Vector3 centre = transform.position;
            ZS_ZombieController controller = ZombieController;

            // Move off the ground a bit
            Vector3 adjustedCentre = centre;
            // Lifted 0.2 so the collision ray starts just above the ground.
            adjustedCentre.y += 0.2f;

            for (int i = 0; i < spawnCount; ++i)
            {
                ZS_ZombieController newZombie = ZS_ZombieManagerServer.SpawnZombieFromType(spawnZombie);
                Vector3 spawnPos;

                // Offset a little bit from the parent
                if (spawnHelperInstance != null && spawnHelperInstance.GetPosition(i, out spawnPos))
                {
                    // Adjust the position to find an empty spot
                    Vector3 adjustedPos = new Vector3(spawnPos.x, spawnPos.y + 0.2f, spawnPos.z);

                    // Example: centre (0, 0, 0) lifted to (0, 0.2, 0) and helper position (3, 0,
                    // 4) lifted to (3, 0.2, 4) give delta (3, 0, 4), length 5, so the zombie lands
                    // up to 5 units out along that line.
                    Vector3 delta = adjustedPos - adjustedCentre;

                    //Verify that the position is valid, in case the spawn location is surrounded
                    spawnPos = CheckForCollision(adjustedCentre, delta);
                }
                else
                {
                    // Without a helper or a position for index i, the zombie uses the parent's
                    // position with no collision check.
                    spawnPos = centre;
                }

                newZombie.transform.position = spawnPos;

                ZS_BossHealthTrackerSplit splitCast = newZombie.GetComponent<ZS_BossHealthTrackerSplit>();
                if (splitCast != null)
                {
                    splitCast.ParentZombie = controller;
                }

                SingletonBase<ZS_WaveSystemServer>.Instance.ZombieSpawnedExternal(newZombie, 1f, 1f, true, 0);
            }
        }

        // Uses the circumstance stored by OnChangeHealth when the rage began.
        ZombieController.BeforeDeath(deathCircumstance);
    }

    private static Vector3 CheckForCollision(Vector3 currentPos, Vector3 delta)
    {
        // A zero-length delta has no direction, so the start point is returned.
        float targetRange = delta.magnitude;
        if (targetRange <= 0f)
        {
            DebugWrapper.LogException("The magnitude is 0, that shouldn't happen", DebugWrapper.ErrorSeverity.Info);
            return currentPos;
        }

        Vector3 directionVector = delta / targetRange;
        float endPointDistance = targetRange;

        Vector3 foundPoint;
        ZS_RaycastCache raycastCache = ObjectPoolingSystem.GetInstance<ZS_RaycastCache>();
        RaycastHit[] hits = raycastCache.hits;
        int layerMask = ZS_GameUtilities.GetLayerNavigationCollision();
        // Hits from RaycastNonAlloc are not sorted, so the loop keeps the shortest distance among
        // blocking hits.
        int resultsCount = Physics.RaycastNonAlloc(currentPos, directionVector, hits, targetRange, layerMask);
        for (int i = 0; i < resultsCount; ++i)
        {
            RaycastHit result = hits[i];

            // Hits beyond the nearest blocker found so far cannot shorten the result.
            if (result.distance > endPointDistance)
            {
                continue;
            }

            ZS_PhysicsProperties physicsProperties = result.collider.GetComponent<ZS_PhysicsProperties>();
            // Colliders without health always block; ones with health block only when their target
            // object is a building, so other characters do not stop the spawn.
            if (physicsProperties == null || physicsProperties.Health == null)
            {
                endPointDistance = result.distance;
                continue;
            }

            GameObject targetGameObject = physicsProperties.Health.TargetGameObject;
            if (targetGameObject == null)
            {
                DebugWrapper.LogException(string.Format("TargetGameObject is null, this shouldn't be the case on {0}", physicsProperties.Health), DebugWrapper.ErrorSeverity.Warning);
            }
            else if (targetGameObject.GetComponent<ZS_BuildingBase>() != null)
            {
                endPointDistance = result.distance;
            }
        }

        raycastCache.Release();
        // Example: a wall hit at 2 on a 5-unit ray places the zombie 2 units from the start, at
        // the wall's surface.
        foundPoint = currentPos + directionVector * endPointDistance;
        return foundPoint;
    }

    private void Scream_2()
    {
    }

    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        if (!isDead)
        {
            return;
        }

        // Guards the callback even though OnEnable only registers when spawnCount is above zero.
        if (spawnCount == 0)
        {
            return;
        }

        if (didStartAnimation == false)
        {
            deathCircumstance = new DeathCircumstance(false, ownerObject, player == null ? PlayerIdentity.kInvalidPlayerIdentity : player.PlayerIdentity);
            didStartAnimation = true;
            ZombieController.AnimatorEvents.SetTrigger(ref kAnimatorVariable_rage);
        }
    }
}
