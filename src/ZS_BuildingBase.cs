/*
 * Drives one placed building from placement to destruction. Awake and OnEnable run a one-time
 * setup that wires the interactable, the nav graph volume and a network health handler. OnEnable
 * also snaps the transform onto the build grid and a 90 degree yaw. When health changes, the
 * building reweights pathfinding and updates a health box that shows only in build mode. Damage
 * flashes overlay copies of the child meshes, animated each late update until the manager's damage
 * length runs out. Death explodes child parts and destroys the object. Static Snap, SnapRotation
 * and GetCoordinates hold the grid maths used by placement and gizmos.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Pathfinding;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.Rendering;

using Object = UnityEngine.Object;

/// <summary>
/// Health is fetched once in OnInstantiate and then used without null checks in OnEnable, OnBuild,
/// Repair and SellBuilding, so the component must be present.
/// </summary>
[RequireComponent(typeof(ZS_Health))]
public class ZS_BuildingBase : ZS_BuildingConstData, ZS_IOnChangeHealth, GlobalCallbackSystem.LocalCallbackInterface, ZS_IOnBuildModeEntered, IOnExternalLateUpdate
{
    /// <summary>
    /// Gizmo colours are exposed as properties, so each read builds a fresh value.
    /// </summary>
    public static Color kColourGizmo_PhysicalSize
    {
        get { return new Color(1.0f, 0.0f, 0.0f, 0.5f); }
    }

    public static Color kColourGizmo_BuildingSelected
    {
        get { return Color.red; }
    }

    public static Color kColourGizmo_BuildingNotSelected
    {
        get { return Color.blue; }
    }

    public static Color kColourGizmo_BuildingCoordinates
    {
        get { return Color.green; }
    }

    public CachedComponent<ZS_Interactable> interactible;
    [Header("NonConst")]
    [SerializeField, ReadOnly]
    private ZS_Health health;
    [SerializeField, HideInInspector]
    private CachedComponent<ZS_Faction> faction;
    /// <summary>
    /// Looked up among the children during OnInstantiate. While it is null, UpdateNavMeshVolume and
    /// UpdatePathfindingWeight do nothing.
    /// </summary>
    private ZS_GraphUpdateInterface graphUpdateInterface;

    /// <summary>
    /// Sets up both cached wrappers to take their components from this same object.
    /// </summary>
    public ZS_BuildingBase()
    {
        interactible = new CachedComponent<ZS_Interactable>(this, ESourceOfCachedComponent.SELF, false, true);
        faction = new CachedComponent<ZS_Faction>(this, ESourceOfCachedComponent.SELF, true, true);
    }

    public ZS_Interactable Interactible
    {
        get { return interactible.GetComponent; }
    }

    public ZS_Faction Faction
    {
        get { return faction.GetComponent; }
    }

    /// <summary>
    /// Created the first time UpdateHealthIndicator needs to show it, then only toggled afterwards.
    /// </summary>
    private MeshRenderer buildingHealthIndicator;

    /// <summary>
    /// Overlay copies of each child mesh, built once in StartInternal. They are activated when
    /// damage starts and hidden again when the flash ends.
    /// </summary>
    private List<MeshRenderer> damageIndicatorObjects;
    /// <summary>
    /// A per-building clone of the manager's damage material, so animating its alpha does not tint
    /// other buildings.
    /// </summary>
    private Material damagingMaterial;

    /// <summary>
    /// Time.time at which the current damage flash began. It is set only when a flash starts, so
    /// hits during a running flash do not extend it.
    /// </summary>
    private float lastHit = 0.0f;

    /// <summary>
    /// True while the damage flash runs. It gates both the late-update work and the start of a new
    /// flash.
    /// </summary>
    private bool isPerformingHit;

    [SerializeField]
    private ZS_Skill_EnabledHelper skillBuildingEnabled = new ZS_Skill_EnabledHelper(true);

    [SerializeField]
    private ZS_BuildingExplode[] buildingExplodings;

    [SerializeField, ReadOnly]
    private Renderer[] renderers;
    [SerializeField]
    private ExternalLateUpdate externalLateUpdate;

    public ZS_Health Health
    {
        get { return health; }
    }

    /// <summary>
    /// int.MinValue marks the index as never assigned, and the getter reports 0 in that case.
    /// </summary>
    int floorIndex = int.MinValue;
    public int FloorIndex
    {
        get { return floorIndex == int.MinValue ? 0 : floorIndex; }
        set { floorIndex = value; }
    }

    public Renderer[] Renderers
    {
        get { return renderers; }
    }

    /// <summary>
    /// Determine if you can build the given building
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public bool IsBuildingAllowed(PlayerIdentity player)
    {
        // Answered per player by the skill helper, which is constructed enabled by default.
        return skillBuildingEnabled.Value(player);
    }

    private bool instantiated;
    /// <summary>
    /// Both Awake and OnEnable call this, and the flag makes OnInstantiate run only on the first
    /// call.
    /// </summary>
    private void Instantiate()
    {
        if (instantiated)
        {
            return;
        }

        instantiated = true;

        OnInstantiate();
    }

    protected virtual ZS_Interactable.Information GetInformation()
    {
        return new ZS_Interactable.Information(GetPreviewSprite, BuildingName);
    }

    protected virtual void OnInstantiate()
    {
        // The explode parts stay hidden until BuildingDied triggers them. Null slots in the array
        // are skipped.
        foreach (ZS_BuildingExplode buildingExploding in buildingExplodings)
        {
            if (buildingExploding != null)
            {
                buildingExploding.gameObject.SetActive(false);
            }
        }

        if (Interactible != null)
        {
            Interactible.SetInformationCallback(GetInformation);
        }

        // Must run before UpdateNavMeshVolume on the next line, which does nothing without a graph
        // update interface.
        GetComponentInChildren<ZS_GraphUpdateInterface>(ref graphUpdateInterface);

        UpdateNavMeshVolume();

        GetComponent(out health);
        
        // Routes incoming SetHealth network messages to OnMessage.
        Register<ZS_CharacterControl.SetHealthMessage>(EInstancedGameMessages.SetHealth, OnMessage);

        ZS_FlameEffect flameEffect = GetComponent<ZS_FlameEffect>();
        if (flameEffect != null)
        {
            flameEffect.UpdatePoints();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        Instantiate();
    }

    protected override void Start()
    {
        base.Start();
        // Any exception from the overlay setup is caught and logged with the object's full name
        // and active flags, and Start then returns normally.
        try
        {
            StartInternal();
        }
        catch (System.Exception)
        {
            DebugWrapper.LogException(string.Format("Exception on this object {0}, activeInHierarchy={1}, activeSelf={2}", this.GetFullName(), gameObject.activeInHierarchy, gameObject.activeSelf), DebugWrapper.ErrorSeverity.DISPLAY_HOURGLASS);
        }
    }

    private void StartInternal()
    {
        // Builds the damage overlay. Each child MeshRenderer that has a MeshFilter gets a new
        // child object with the same mesh, no shadows, and a slightly larger scale so it sits just
        // outside the original surface.
        if (ShouldDoDamageIndicator)
        {
            // The overlay list is built only if it does not exist yet.
            if (damageIndicatorObjects == null)
            {
                MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
                damageIndicatorObjects = new List<MeshRenderer>(renderers.Length);

                foreach (MeshRenderer renderer in renderers)
                {
                    MeshFilter meshFilter = renderer.gameObject.GetComponent<MeshFilter>();
                    if (meshFilter != null)
                    {
                        GameObject indicatorObject = new GameObject(renderer.gameObject.name);
                        MeshFilter filter = indicatorObject.AddComponent<MeshFilter>();
                        MeshRenderer indicatorRenderer = indicatorObject.AddComponent<MeshRenderer>();

                        // Reading .mesh and .materials in Unity yields per-instance copies, so the
                        // overlay does not share the source renderer's arrays.
                        filter.mesh = meshFilter.mesh;
                        indicatorRenderer.materials = renderer.materials;
                        indicatorRenderer.receiveShadows = false;
                        indicatorRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                        Transform indicatorTransform = indicatorObject.transform;
                        indicatorTransform.SetParent(renderer.transform);
                        indicatorTransform.localPosition = Vector3.zero;
                        indicatorTransform.localRotation = Quaternion.identity;
                        // A 1.001 scale grows a 2 unit wide mesh to 2.002, which keeps the overlay
                        // faces in front of the originals.
                        indicatorTransform.localScale = Vector3.one * 1.001f;

                        damageIndicatorObjects.Add(indicatorRenderer);
                    }
                }
            }

            // Without a manager there is no damage material, so the overlays are hidden and
            // damagingMaterial stays null. The late update then skips the colour animation.
            if (ZS_BuildingManager.Instance == null)
            {
                Debug.LogWarning("ZS_BuildingManager.Instance is null");
                foreach (MeshRenderer meshRenderer in damageIndicatorObjects)
                {
                    meshRenderer.gameObject.SetActive(false);
                }
                return;
            }

            // Object.Instantiate on a material clones it, which gives this building its own
            // animatable copy.
            damagingMaterial = Instantiate(ZS_BuildingManager.Instance.BuildingTakedamageMaterial);
            foreach (MeshRenderer meshRenderer in damageIndicatorObjects)
            {
                // The materials getter returns a copy, so every slot is replaced and the array is
                // assigned back below for the change to take effect.
                Material[] materials = meshRenderer.materials;
                for (int i = 0; i < materials.Length; i++)
                {
                    materials[i] = damagingMaterial;
                }

                meshRenderer.materials = materials;
            }

            // Disable the indicator after copying the material over
            foreach (MeshRenderer meshRenderer in damageIndicatorObjects)
            {
                meshRenderer.gameObject.SetActive(false);
            }
        }
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        bool buildingEnabled = BuildingEnabled;

        Renderer[] sceneRenderers = GetComponentsInChildren<Renderer>(true);
        // Refreshes the serialized renderer cache, including inactive children, only when the set
        // of child renderers has changed.
        if (renderers == null || renderers.Length != sceneRenderers.Length || renderers.SequenceEqual(sceneRenderers) == false)
        {
            renderers = sceneRenderers;
        }

        // Hit handling calls SetCallback on this component, so it is added in the editor if it is
        // missing.
        if (externalLateUpdate == null)
        {
            externalLateUpdate = this.GetOrAddComponent<ExternalLateUpdate>();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Repeats the guarded setup in case OnEnable reaches it first. A repeat call does nothing.
        Instantiate();

        // Both registrations are undone in OnDisable, so re-enabling never registers twice.
        Health.OnHealthChanged.Register(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildModeEntered>(this);

        // Make sure this building obey the build rule
        Transform transform = base.transform;

        // Snap the euler angle
        Vector3 euler = transform.eulerAngles;
        // Yaw is snapped first, because Snap rotates the footprint by this yaw when computing the
        // grid offset.
        euler = (Vector3)SnapRotation(euler);
        transform.eulerAngles = euler;

        // Get where it should be snapped
        ZS_Vector3 snapped = Snap(transform.position, euler, BuildingSize);

        // Finally update it to the closest position
        if (float.IsNaN(snapped.x) == false && float.IsNaN(snapped.y) == false && float.IsNaN(snapped.z) == false && base.transform.position != snapped)
        {
            base.transform.position = snapped;
        }

        // Re-sent because the snap above may have moved the building.
        UpdateNavMeshVolume();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildModeEntered>(this);
        Health.OnHealthChanged.Unregister(this);
    }

    protected virtual void OnDrawGizmosSelected()
    {
        Transform xform = base.transform;
        Vector3 position = xform.position;
        // The first call draws the grid footprint. The cube drawn below it shows the physical
        // size, lifted by half its height.
        RenderGizmo(this, xform.eulerAngles, position);


        Gizmos.color = kColourGizmo_PhysicalSize;
        Gizmos.DrawCube(position + BuildingPhysicalOffset.XZY(BuildingPhysicalSize.y * 0.5f), BuildingPhysicalSize);
    }

    /// <summary>
    /// The special fields hold zero values until InitialiseSpecial sets them.
    /// </summary>
    private ZS_Vector3 specialFrom;
    public ZS_Vector3 SpecialFrom
    {
        get { return specialFrom; }
    }

    private ZS_Vector3 specialTo;
    public ZS_Vector3 SpecialTo
    {
        get { return specialTo; }
    }

    private int specialCount;
    public int SpecialCount
    {
        get { return specialCount; }
    }

    /// <summary>
    /// Using this to initialise state of special state
    /// (Such as multiple walls/pipes to place down together when dragging, this would be called to each of them when they are placed together
    /// </summary>
    /// <param name="worldPositionFrom"></param>
    /// <param name="worldPositionTo"></param>
    /// <param name="count"></param>
    public virtual void InitialiseSpecial(ZS_Vector3 worldPositionFrom, ZS_Vector3 worldPositionTo, int count)
    {
        specialFrom = worldPositionFrom;
        specialTo = worldPositionTo;
        specialCount = count;
    }

    void IOnExternalLateUpdate.OnExternalLateUpdate()
    {
        // The callback is registered only while a flash runs, but this check also stops stray
        // calls.
        if (isPerformingHit == false)
        {
            return;
        }

        ZS_BuildingManager buildingManager = ZS_BuildingManager.Instance;
        if (buildingManager == null)
        {
            DebugWrapper.LogException("BuildingManager is null", DebugWrapper.ErrorSeverity.DISPLAY_HOURGLASS);
            return;
        }

        float damageLength = buildingManager.DamageLength;
        // Example: with DamageLength 0.5 and a hit at t=10, at t=10.25 perc is 0.5 and alpha is
        // scaled by the curve at 0.5. At t=10.6 the overlays are hidden and the callback is
        // removed.
        float timeFrom = Time.time - lastHit;

        if (timeFrom > damageLength)
        {
            if (damageIndicatorObjects != null)
            {
                foreach (MeshRenderer damageIndicatorObject in damageIndicatorObjects)
                {
                    damageIndicatorObject.gameObject.SetActive(false);
                }
            }
            isPerformingHit = false;
            // Unregisters itself so the late update stops running every frame once the flash is
            // over.
            externalLateUpdate.SetCallback(this, false);
        }
        else
        {
            if (damagingMaterial != null)
            {
                AnimationCurve curve = buildingManager.DamageIntensity;
                Color colour = buildingManager.DamageColour;

                float perc = timeFrom / damageLength;

                float curveValue = curve.Evaluate(perc);
                colour.a *= curveValue;
                // Writes the colour through the shader property named "_Colour". Only the alpha
                // varies over time.
                damagingMaterial.SetColor("_Colour", colour);
            }
        }
    }

    void ZS_IOnBuildModeEntered.OnBuildModeEntered(ZS_PlayerControl player, bool entered)
    {
        // The flag is stored so that later health changes keep the indicator consistent with build
        // mode.
        showingHealthIndicator = entered;
        UpdateHealthIndicator(health.HealthPerc);
    }

    private bool showingHealthIndicator;
    private void UpdateHealthIndicator(float perc)
    {
        // The box is shown only in build mode and only when the building is damaged. Full health
        // (perc 1) hides it.
        bool shouldShow = showingHealthIndicator && perc < 1.0f;

        // The prefab is instantiated under this transform and its material cloned, so each
        // building tints independently.
        if (PrefabHealthState != null && buildingHealthIndicator == null && shouldShow)
        {
            buildingHealthIndicator = Instantiate(PrefabHealthState, transform);
            buildingHealthIndicator.material = Instantiate(buildingHealthIndicator.material);
            Vector2 size = BuildingSize;
            // Example: BuildingSize (2,3) gives a scale of (2,2,3) and a local y of 1, so the box
            // rests on the building's base.
            float height = 2.0f;
            buildingHealthIndicator.transform.localScale = new Vector3(size.x, height, size.y);
            buildingHealthIndicator.transform.localPosition = new ZS_Vector3(0.0f, height * 0.5f, 0.0f);
        }

        if (buildingHealthIndicator != null)
        {
            buildingHealthIndicator.gameObject.SetActive(shouldShow);
            if (shouldShow)
            {
                Color green = new Color(0, 1, 0, 0.5f);
                Color red = new Color(1, 0, 0, 0.5f);

                // At perc 0.25 the colour is three quarters red and one quarter green, and the
                // alpha stays 0.5.
                buildingHealthIndicator.material.color = Color.Lerp(red, green, perc);

                UpdateHealthObject(buildingHealthIndicator);
            }
        }
    }


    /// <summary>
    /// Update the health object off the health target, override to perform custom shit
    /// </summary>
    /// <param name="healthIndicator"></param>
    protected virtual void UpdateHealthObject(MeshRenderer healthIndicator)
    {
    }

    /// <summary>
    /// The nav volume is twice the physical size and is raised to almost half its own height.
    /// Example: physical size (1,2,1) gives bounds (2,4,2) and an offset y of 1.9.
    /// </summary>
    private void UpdateNavMeshVolume()
    {
        if (graphUpdateInterface == null)
        {
            return;
        }

        ZS_Vector3 bounds = BuildingPhysicalSize * 2.0f;
        ZS_Vector3 offset = BuildingPhysicalOffset.XZY(bounds.y * 0.5f - 0.1f);
        graphUpdateInterface.UpdateSize(bounds, offset);
    }


    /// <summary>
    ///  Render the gizmo for the building here with the given rotation and position
    ///  This will be useful for building since it past some data in
    /// </summary>
    /// <param name="building"></param>
    /// <param name="rotation"></param>
    /// <param name="_position"></param>
    public static void RenderGizmo(ZS_BuildingBase building, ZS_Vector3 _eulerAngles, ZS_Vector3 _position, bool selected = false)
    {
        // Gizmos.matrix is saved here and restored after the wire cube, so the coordinate spheres
        // and later gizmos draw in world space.
        Matrix4x4 oldMatrix = Gizmos.matrix;

        ZS_Vector3 _rotation = SnapRotation(_eulerAngles);

        // Extract the rotation
        Gizmos.matrix = Matrix4x4.TRS(Snap(_position, _eulerAngles, building.BuildingSize) + new ZS_Vector3(0.0f, building.BuildingHeight * 0.5f, 0.0f), Quaternion.Euler(_rotation), Vector3.one);

        if (selected)
        {
            Gizmos.color = kColourGizmo_BuildingSelected;
        }
        else
        {
            Gizmos.color = kColourGizmo_BuildingNotSelected;
        }

        Gizmos.DrawWireCube(ZS_Vector3.zero, new ZS_Vector3(building.BuildingSize.x, building.BuildingHeight, building.BuildingSize.y));
        Gizmos.matrix = oldMatrix;

        // Then draw the various integer cordiates
        building.GetCoordinates(out var coordList);
        Gizmos.color = kColourGizmo_BuildingCoordinates;
        for (int idx = 0; idx < coordList.Length; ++idx)
        {
            ZS_BuildingCoordinate coord = coordList[idx];
            Gizmos.DrawWireSphere(new ZS_Vector3((int)coord.x, 0.0f, (int)coord.y), 0.1f);
        }
    }

    /// <summary>
    /// Snaps a centre so the footprint edges land on grid lines. The size is rotated by the snapped
    /// yaw, and the centre is measured from the buildable rect's corner plus half that size, then
    /// rounded to the snap step. Example with step 1, rect min (0,0), size (2,3) and yaw 0: offset
    /// (1,0,1.5), position (4.3,0,7.2) becomes (3.3,5.7), rounds to (3,6), and ends at (4,0,7.5).
    /// The y component is never changed.
    /// </summary>
    public static ZS_Vector3 Snap(ZS_Vector3 position, ZS_Vector3 rotation, Vector2 size)
    {
        // This will actually remove any misalignment (e.g. use get up by mistake)
        rotation = SnapRotation(rotation);

        // this is for rectangle bounds
        float angle = Mathf.Deg2Rad * rotation.y;

        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);

        // At 90 degrees the rotation maps (x,y) to roughly (-y,x), so halfSize can be negative. It
        // only shifts the rounding origin.
        size = new Vector2(cos * size.x - sin * size.y,
                sin * size.x + cos * size.y);

        Vector2 halfSize = size * 0.5f;

        ZS_Vector3 offset;
        {
            ZS_BuildingManager buildingManger = ZS_BuildingManager.Instance;
            if (buildingManger != null)
            {
                Rect rect = buildingManger.BuildableLimits();
                offset = new ZS_Vector3(rect.xMin + halfSize.x, 0.0f, rect.yMin + halfSize.y);
            }
            else
            {
                // With no manager the origin is zero, and the centre is simply rounded to the
                // step.
                offset = ZS_Vector3.zero;
            }
        }
        position -= offset;

        float targetSnap = ZS_BuildingManager.SnapTo;
        float offsetX = Mathf.Round(position.x / targetSnap) * targetSnap - position.x;
        float offsetZ = Mathf.Round(position.z / targetSnap) * targetSnap - position.z;

        position.x += offsetX;
        position.z += offsetZ;

        return position + offset;
    }

    public static ZS_Vector3 SnapRotation(ZS_Vector3 rotation)
    {
        // Only yaw is snapped, to the nearest multiple of 90. For example 46 becomes 90 and 200
        // becomes 180, while x and z are left as given.
        rotation.y = Mathf.Round(rotation.y / 90) * 90;

        return rotation;
    }

    protected override void OnUnBuild()
    {
        base.OnUnBuild();

        // Uses the same FloorIndex as registration in OnBuild, so the index must not change while
        // the building is built.
        ZS_BuildingManager.UnregisterBuilding(this, FloorIndex);
    }

    protected override void OnBuild()
    {
        base.OnBuild();

        ZS_BuildingManager.RegisterBuilding(this, FloorIndex);

        // Health is reset before UpdatePathfindingWeight runs, so the weight is computed from full
        // health.
        health.SetCurrentHealth(health.MaxHealth);

        SnapToGrid();

        UpdatePathfindingWeight(health);
    }

    private void SnapToGrid()
    {
        Transform xform = base.transform;
        Vector3 eulerAngles = xform.eulerAngles;
        base.transform.position = Snap(xform.position, eulerAngles, BuildingSize);

        var newRot = SnapRotation(eulerAngles);
        base.transform.eulerAngles = newRot;
    }

    /// <summary>
    /// Repair building. Heal the building for the given percentage
    /// </summary>
    /// <param name="perc"></param>
    public virtual void Repair(float perc)
    {
        // Heals a fraction of the missing health. With max 100, current 40 and perc 0.5, it heals
        // 30 to reach 70.
        float healNeeded = health.MaxHealth - health.Health;

        health.Heal(healNeeded * perc);

        UpdatePathfindingWeight(health);
    }

    /// <summary>
    /// This will "sell" the building out and thus removing it from the game
    /// </summary>
    public void SellBuilding()
    {
        // Removing all current health is expected to kill the building. If it does not, an error
        // is logged and the sale still proceeds.
        bool isMonumentDead = health.Unheal(Health.Health);
        if (isMonumentDead == false)
        {
            UnityEngine.Debug.LogError("The building should be dead");
        }

        UpdatePathfindingWeight(Health);

        OnSellBuilding();

        RanOutOfHealth();
    }

    protected virtual void OnSellBuilding()
    {
    }

    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        // The explicit interface implementation forwards to the virtual method so that subclasses
        // can override it.
        OnChangeHealth(player, targetHealth, isDead, direction, damage, healthFrom, healthTo, damageType, ownerObject, info);
    }

    protected virtual void OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        // Ignores notifications whose health object is not on this building's own GameObject.
        if (targetHealth.gameObject == gameObject)
        {
            UpdatePathfindingWeight(targetHealth);

            if (isDead)
            {
                BuildingDied();

                RanOutOfHealth();
            }
            else
            {
                UpdateHealthIndicator(health.HealthPerc);

                // A flash starts only when health dropped and no flash is already running. Heals
                // never start one.
                if (isPerformingHit == false)
                {
                    if (healthFrom > healthTo)
                    {
                        if (ShouldDoDamageIndicator)
                        {
                            if (damageIndicatorObjects != null)
                            {
                                foreach (MeshRenderer damageIndicatorObject in damageIndicatorObjects)
                                {
                                    damageIndicatorObject.gameObject.SetActive(true);
                                }
                            }
                            isPerformingHit = true;
                            externalLateUpdate.SetCallback(this);
                            // The flash start time drives the fade calculation in
                            // OnExternalLateUpdate.
                            lastHit = Time.time;
                        }
                    }
                }
            }
        }
    }

    protected virtual void BuildingDied()
    {
        // Start the secondary attack
        foreach (ZS_BuildingExplode buildingExploding in buildingExplodings)
        {
            if (buildingExploding == null)
            {
                continue;
            }

            // Only parts whose parent is active in the hierarchy explode.
            Transform parent = buildingExploding.transform.parent;
            if (parent != null && parent.gameObject.activeInHierarchy)
            {
                buildingExploding.Explode();
            }
        }
    }

    private void UpdatePathfindingWeight(ZS_Health targetHealth)
    {
        if (graphUpdateInterface != null)
        {
            float longevity = targetHealth.HealthPerc;
            // The weight scales with remaining health. For example, weight 10 at half health gives
            // 5, and a dead building gives 0.
            float weight = PathfindingWeight * longevity;
            graphUpdateInterface.SetWeight(weight);
        }
    }

    private void RanOutOfHealth()
    {
        // Unity's Destroy takes effect after the current update, so code after this call in the
        // same frame still runs.
        Destroy(gameObject);
    }

    /// <summary>
    /// Get the coordinates of the building
    /// </summary>
    /// <returns></returns>
    public void GetCoordinates(out ManagedStackArray<StackArray_11<ZS_BuildingCoordinate>, ZS_BuildingCoordinate> stackArray)
    {
        // Reads the building's current transform and size, then delegates to the static overload.
        var xform = transform;
        GetCoordinates(out stackArray, xform.position, xform.eulerAngles, BuildingSize);
    }

    /// <summary>
    /// Snap the positoion, rotation and size to int coordinates on the building grid
    /// 
    /// This is used to collect a list of grids the building is take up
    /// 
    /// position - is the centre of where it is going to be placed. This does not have to be on existing building
    /// rotation - angles
    /// size - full size of the building
    /// stackArray - all coordinates the building will be placed in (It is relative to the floor index)
    /// </summary>
    public static void GetCoordinates(out ManagedStackArray<StackArray_11<ZS_BuildingCoordinate>, ZS_BuildingCoordinate> stackArray, ZS_Vector3 _position, ZS_Vector3 _rotation, Vector2 size)
    {
        // The out parameter must be assigned before Add can be called on it.
        stackArray = default; // default while declare

        float snapTo = ZS_BuildingManager.SnapTo;
        // Here the origin is the rect corner plus half a single cell, so the results are cell
        // indices rather than snapped centres.
        float halfSingleSnap = snapTo * 0.5f;

        ZS_Vector3 offset;
        {
            ZS_BuildingManager buildingManger = ZS_BuildingManager.Instance;
            if (buildingManger != null)
            {
                Rect rect = buildingManger.BuildableLimits();
                offset = new ZS_Vector3(rect.xMin + halfSingleSnap, 0.0f, rect.yMin + halfSingleSnap);
            }
            else
            {
                offset = ZS_Vector3.zero;
            }
        }

        ZS_Vector3 snappedPosition = Snap(_position, _rotation, size);

        float angle = SnapRotation(_rotation).y;

        // Steps through the cell centres of the unrotated footprint. With step 1 and size (2,3), i
        // takes the values -0.5 and 0.5, and j takes -1, 0 and 1, giving six cells.
        for (float i = -size.x * 0.5f + halfSingleSnap; i <= size.x * 0.5f - halfSingleSnap; i += snapTo)
        {
            for (float j = -size.y * 0.5f + halfSingleSnap; j <= size.y * 0.5f - halfSingleSnap; j += snapTo)
            {
                float angleRads = Mathf.Deg2Rad * angle;
                float cos = Mathf.Cos(angleRads);
                float sin = Mathf.Sin(angleRads);
                float rotatedI = cos * i - sin * j;
                float rotatedJ = sin * i + cos * j;

                // Continuing the Snap example: centre (4,7.5), i=-0.5 and j=-1 give the cell
                // (3,6), relative to the buildable rect.
                ZS_BuildingCoordinate cord = new ZS_BuildingCoordinate(snappedPosition.x + rotatedI - offset.x, snappedPosition.z + rotatedJ - offset.z);
                stackArray.Add(cord);
            }
        }
    }

    public virtual void UpdateInitialState(PlayerIdentity player)
    {
        // When we join the character within the game, make sure we tell some of the stuffs to owner
        ZS_Health h = Health;
        // Sends a pooled health message, carrying current health and armour, to the given player.
        var message = ObjectPoolingSystem.GetInstance<ZS_CharacterControl.SetHealthMessage>();
        message.Set(h.Health, h.Armour);
        SendNetworkMessage(player, message, true);
    }

    private void OnMessage(ZS_CharacterControl.SetHealthMessage message)
    {
        // Update the health of the character, this will update pathfinding etc as well
        Health.SetCurrentHealth(message.CurrentHealth, message.CurrentArmour);
    }

    /// <summary>
    /// Get how much resource we need to sell this given building off
    /// </summary>
    /// <returns></returns>
    public virtual int CalculateSellCost()
    {
        // The sale refunds the full value in the wave the building was built, and 75% afterwards,
        // scaled by health and rounded up. Example: 100 spent at half health gives 50 in the same
        // wave and 38 later.
        float spentMult;
        if (SingletonBase<ZS_WaveSystemClient>.Instance.CurrentWave == WaveBuiltOn)
        {
            spentMult = 1.0f;
        }
        else
        {
            spentMult = 0.75f;
        }

        float target = MoneySpent;
        float health = Health.HealthPerc;

        return Mathf.CeilToInt(target * health * spentMult);
    }

    /// <summary>
    /// Return the cost in resource to repair this building off
    /// </summary>
    /// <returns></returns>
    public virtual int CalculateRepairCost()
    {
        // The repair cost is proportional to missing health. With 100 spent and health at 0.75, it
        // costs 25.
        const float percRepair = 1.0f;

        float target = MoneySpent;
        float health = Health.HealthPerc;

        return Mathf.CeilToInt(target * (1.0f - health) * percRepair);
    }

    [System.Serializable]
    class MaterialController
    {
        public MeshRenderer meshRenderer;
        public Material normalMaterial;
        public Material transparentMaterial;
        public bool normalrendering;
    }

    /// <summary>
    /// Return the building status that will be shown in the UI
    /// 
    /// This is a bit unsatisfying approach to deal with it, 
    /// HOWEVER  trying to collect things from building is a bit of a pain so will just let each of the building handle their own
    /// </summary>
    /// <returns></returns>
    public virtual string GetBuildingStatus()
    {
        // "Operating"
        return "Operating";
    }
}

/// <summary>
/// A serializable prefab reference typed to ZS_BuildingBase.
/// </summary>
[System.Serializable]
public class ZS_PrefabBuildingBase : ZS_PrefabComponent<ZS_BuildingBase>
{
    public ZS_PrefabBuildingBase()
    {}
}
