/*
 * Keeps a per-floor registry of placed buildings on a square grid and answers placement, cost and
 * build-mode questions against it. World positions become integer cell coordinates measured from
 * each floor's buildable rectangle (BuildableLimits), and those coordinates key the floor
 * dictionaries that RegisterBuilding and UnregisterBuilding keep in step with the building lists
 * and per-limit groups. Blocked cells come from a Base64 TextAsset that is decoded once and merged
 * into the floors by EnsureBlockersApplied before the first blocked-cell query. Build requests
 * snap the position, check GetPlacementStatus, instantiate and set up the placeable, then charge
 * cash; sell and repair paths price buildings through per-player skill multipliers and move cash
 * and score through the game manager. Wave-state and elevator callbacks drive one
 * canEnterBuildMode flag, which is broadcast only when it changes.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using Random = UnityEngine.Random;

/// <summary>
/// The building manager is responsible for all building related actions, especially those regarding spawning, pooling, replacing etc.
/// </summary>
public class ZS_BuildingManager : Singleton<ZS_BuildingManager>,
    ZS_IOnWaveStatusChanged,
    ZS_IOnPlayerEnterElevator,
    ZS_IOnPlayerExitElevator
{
    public ZS_BuildingManager() { }

    /// <summary>
    /// Serializable snapshot of placed buildings, one Building entry per structure holding owner
    /// faction, name, 2D position, rotation and corner flag.
    /// </summary>
    [Serializable]
    public class BuildingLayout
    {
        public List<Building> buildings = new List<Building>();

        [Serializable]
        public struct Building
        {
            public ZS_EFaction owner;
            public string name;
            public Vector2 position;
            public float rotation;
            public bool isCorner;
        }
    }

    #region New Features

#pragma warning disable 0414
    /// <summary>
    /// Per-player skill multipliers, each with a base value of 1: the buy and repair helpers are
    /// built with isIncreasing false and the strength helper with true. The repair one scales
    /// CalculateRepairCost and the strength one scales maximum health in BuildBuilding and
    /// BuildBuildingSpecial.
    /// </summary>
    [SerializeField]
    private ZS_Skill_IncreaseHelper skillBuildingsCheaperBuy = new ZS_Skill_IncreaseHelper(isIncreasing: false, baseValue: 1f);
    [SerializeField]
    private ZS_Skill_IncreaseHelper skillBuildingsCheaperRepair = new ZS_Skill_IncreaseHelper(isIncreasing: false, baseValue: 1f);
    [SerializeField]
    private ZS_Skill_IncreaseHelper skillBuildingsStronger = new ZS_Skill_IncreaseHelper(isIncreasing: true, baseValue: 1f);
#pragma warning restore 0414

    /// <summary>
    /// Exposes the cheaper-buy skill value for the given player so outside pricing code can apply
    /// it.
    /// </summary>
    public float SkillBuildingsCheaperBuy(PlayerIdentity player)
    {
        return skillBuildingsCheaperBuy.Value(player);
    }

    #endregion

    #region Blocked Coordinates

    /// <summary>
    /// Compact stored form of one blocked grid cell, with the floor as a byte and grid X/Y as
    /// shorts; the constructor narrows its int arguments with plain casts.
    /// </summary>
    [Serializable]
    private struct BlockedCoordinatePair
    {
        public byte floor;
        public short coordinateX;
        public short coordinateY;

        public BlockedCoordinatePair(int floor, int coordinateX, int coordinateY)
        {
            this.floor = (byte)floor;
            this.coordinateX = (short)coordinateX;
            this.coordinateY = (short)coordinateY;
        }
    }

    /// <summary>
    /// Holds the blocked-cell asset and, after Load, the decoded list. The list is not serialized,
    /// so a fresh or reloaded instance starts with it null, and Load then decodes again.
    /// </summary>
    [Serializable]
    private struct BlockedCoordinateContainer
    {
        [SerializeField]
        private TextAsset file;
        [NonSerialized]
        public List<BlockedCoordinatePair> coordinates;

        private bool isLoaded;

        public void Load()
        {
            // Returns early only when a load has happened and the list still exists; a null list
            // forces a decode even if isLoaded is already set.
            if (isLoaded && coordinates != null)
            {
                return;
            }
            isLoaded = true;

            // With no asset assigned the result is an empty list, so callers can iterate
            // coordinates after any Load without a null check.
            if (file == null)
            {
                coordinates = new List<BlockedCoordinatePair>();
                return;
            }

            // The asset text is Base64; the decoded bytes begin with a 32-bit record count,
            // followed by that many records.
            using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(file.text)))
            {
                using (var reader = new System.IO.BinaryReader(ms))
                {
                    var count = reader.ReadInt32();
                    coordinates = new List<BlockedCoordinatePair>(count);
                    for (var i = 0; i < count; i++)
                    {
                        BlockedCoordinatePair pair = new BlockedCoordinatePair();
                        // Fields are filled in the order floor, X, Y, so every stored record has
                        // to follow that same order.
                        reader.Read(ref pair.floor);
                        reader.Read(ref pair.coordinateX);
                        reader.Read(ref pair.coordinateY);
                        coordinates.Add(pair);
                    }
                }
            }
        }

        public void Save(List<BlockedCoordinatePair> newCoordinates)
        {
            throw new Exception("Not suppose to be called");
        }
    }

    [SerializeField]
    private BlockedCoordinateContainer savedBlockedContainer;

    /// <summary>
    /// Editor context-menu action that rebuilds the blocked-cell list by probing the centre of
    /// every grid cell on every floor for building blockers, then hands the collected list to the
    /// container's Save.
    /// </summary>
    [ContextMenu("UpdateBlocked")]
    public void UpdateBlockedCoordinates()
    {
        var found = new List<BlockedCoordinatePair>();
        // Hits go into the shared raycast cache buffer, so the number of colliders seen per cell
        // is capped by that buffer's length.
        var container = ObjectPoolingSystem.GetInstance<ZS_RaycastCache>();
        var snapped = SnapTo;
        var halfSnapped = snapped * 0.5f;

        for (var floorIndex = 0; floorIndex < boundaries.Length; floorIndex++)
        {
            var boundary = BuildableLimits(floorIndex);

            // Moving each edge in by half a cell puts every sample on a cell centre; with xMin 0.3
            // and SnapTo 1 the X samples are 0.8, 1.8, 2.8 and so on while they stay below xMax -
            // 0.5.
            var xMin = boundary.xMin + halfSnapped;
            var xMax = boundary.xMax - halfSnapped;
            var yMin = boundary.yMin + halfSnapped;
            var yMax = boundary.yMax - halfSnapped;

            for (var x = xMin; x < xMax; x += snapped)
            {
                for (var y = yMin; y < yMax; y += snapped)
                {
                    var position = new ZS_Vector3(x, floorIndex, y);
                    // The box starts 100 units above the sample, whose Y holds the floor index,
                    // and sweeps 1000 units down with half-cell extents. It therefore only meets
                    // colliders on the building-blocker mask that lie under this cell's footprint.
                    var bounds = Physics.BoxCastNonAlloc(new ZS_Vector3(position.x, position.y + 100f, position.z), new Vector3(halfSnapped, halfSnapped, halfSnapped), Vector3.down, container.hits, Quaternion.identity, 1000f, ZS_GameUtilities.GetBuildingBlockerMask());
                    for (var i = 0; i < bounds; i++)
                    {
                        var hit = container.hits[i];
                        var blocker = hit.collider.GetComponent<ZS_BuildingBlocker>();
                        if (blocker == null)
                        {
                            continue;
                        }

                        if (!blocker.IsBoundaryEnabled)
                        {
                            continue;
                        }

                        // The coordinate is measured against this floor's limits, while the stored
                        // floor comes from the blocker itself; a blocker that reports another
                        // floor is ignored so each floor's sweep records only its own cells.
                        var coordinate = GetBuildingCoordinatesFromLocation(position, this, floorIndex);
                        var pair = new BlockedCoordinatePair(blocker.FloorIndex, coordinate.x, coordinate.y);
                        if (floorIndex != pair.floor)
                        {
                            continue;
                        }

                        // The linear scan over found keeps repeats out of the list. An accepted
                        // blocker or a duplicate both end the hit loop, so each cell is added at
                        // most once.
                        var skip = false;
                        foreach (var previous in found)
                        {
                            if (previous.floor == pair.floor && previous.coordinateX == pair.coordinateX && previous.coordinateY == pair.coordinateY)
                            {
                                skip = true;
                                break;
                            }
                        }

                        if (skip)
                        {
                            break;
                        }
                        found.Add(pair);
                        break;
                    }
                }
            }
        }

        savedBlockedContainer.Save(found);
    }

    /// <summary>
    /// Set once the saved blocked cells have been merged into the floor sets; EnsureBlockersApplied
    /// pairs it with the container's list check, so a lost list triggers a new merge.
    /// </summary>
    private bool isBlockedCoordinatesApplied;

    /// <summary>
    /// Merges the saved blocked cells into each floor's coordinatesBlocked set. It runs from Start
    /// and lazily from IsBuildingBlocked, so whichever comes first does the work and later calls
    /// return early.
    /// </summary>
    private void EnsureBlockersApplied()
    {
        if (isBlockedCoordinatesApplied && savedBlockedContainer.coordinates != null)
        {
            return;
        }
        isBlockedCoordinatesApplied = true;

        savedBlockedContainer.Load();

        foreach (var pair in savedBlockedContainer.coordinates)
        {
            // GetNthFloor clamps the stored floor into 0..2 and creates floors on demand, so a
            // record for floor 5 lands on floor 2. Because the target is a set, a repeated merge
            // adds nothing new.
            var floor = GetNthFloor(pair.floor);
            floor.coordinatesBlocked.Add(new ZS_BuildingCoordinate(pair.coordinateX, pair.coordinateY));
        }
    }

    #endregion

    #region Floors

    /// <summary>
    /// Per-floor registry. It is a struct of reference-type collections, so a copy returned by
    /// GetNthFloor shares the stored dictionaries and lists, and anything added through the copy
    /// reaches the stored floor.
    /// </summary>
    protected struct BuildingFloor
    {
        /// <summary>
        /// Every occupied grid cell maps to the building covering it; a building that spans several
        /// cells appears under each of them.
        /// </summary>
        public Dictionary<ZS_BuildingCoordinate, ZS_BuildingBase> buildingHashMap;
        /// <summary>
        /// Buildings grouped by their limit asset; BuildingsPlaced counts these groups to enforce
        /// MaxCount.
        /// </summary>
        public Dictionary<ZS_BuildingLimit, List<ZS_BuildingBase>> buildingsLimited;
        /// <summary>
        /// Cells on which nothing may be built, filled from the blocked-cell asset by
        /// EnsureBlockersApplied.
        /// </summary>
        public HashSet<ZS_BuildingCoordinate> coordinatesBlocked;
        /// <summary>
        /// Each registered building appears once, however many cells it covers.
        /// </summary>
        public List<ZS_BuildingBase> buildingList;
    }
    protected List<BuildingFloor> floors = new List<BuildingFloor>();

    /// <summary>
    /// Clamps the index to 0..2, appends empty floors until that index exists, then returns it. On
    /// an empty list a request for 1 creates floors 0 and 1 and returns floor 1; a negative request
    /// maps to floor 0.
    /// </summary>
    private BuildingFloor GetNthFloor(int floor)
    {
        floor = Mathf.Clamp(floor, 0, 2);
        while (floors.Count <= floor)
        {
            var newFloor = new BuildingFloor()
            {
                buildingHashMap = new Dictionary<ZS_BuildingCoordinate, ZS_BuildingBase>(),
                buildingsLimited = new Dictionary<ZS_BuildingLimit, List<ZS_BuildingBase>>(),
                coordinatesBlocked = new HashSet<ZS_BuildingCoordinate>(),
                buildingList = new List<ZS_BuildingBase>(),
            };

            floors.Add(newFloor);
        }

        return floors[floor];
    }

    /// <summary>
    /// Picks the floor by the game manager's LevelFloorIndex at the moment of the call.
    /// </summary>
    private BuildingFloor CurrentFloor()
    {
        return GetNthFloor(ZS_GameManagerClient.Instance.LevelFloorIndex);
    }

    /// <summary>
    /// These shortcuts resolve the current floor on every access, so if LevelFloorIndex changes
    /// between two calls they refer to different collections.
    /// </summary>
    private Dictionary<ZS_BuildingCoordinate, ZS_BuildingBase> buildingHashMap => CurrentFloor().buildingHashMap;
    private Dictionary<ZS_BuildingLimit, List<ZS_BuildingBase>> buildingsLimited => CurrentFloor().buildingsLimited;
    private HashSet<ZS_BuildingCoordinate> coordinatesBlocked => CurrentFloor().coordinatesBlocked;
    protected List<ZS_BuildingBase> buildingList => CurrentFloor().buildingList;



    /// <summary>
    /// Buildable area for one floor. The min and max transforms give opposite corners in world XZ,
    /// modifiers nudge the centre, and OnAwake fills the cached rect so later lookups skip the
    /// transform math. Boundaries is a class, so writing the cache through an array element updates
    /// the shared instance.
    /// </summary>
    [Serializable]
    private class Boundaries
    {
        public Transform min;
        public Transform max;
        public Modifiers[] modifiers;

        [NonSerialized]
        public bool isCached;
        [NonSerialized]
        public Rect cachedRect;

        /// <summary>
        /// An extra min/max pair whose centre, compared with the main rectangle's centre, shifts
        /// the final centre by half the fractional cell offset on the chosen axes; None adds
        /// nothing.
        /// </summary>
        [Serializable]
        public class Modifiers
        {
            public enum EAlignment
            {
                None,
                AlignX,
                AlignY,
                AlignXY,
            }

            public EAlignment alignment;
            public Transform min;
            public Transform max;
        }
    }
    [SerializeField]
    private Boundaries[] boundaries;

    /// <summary>
    /// Grid cell size in world units; every snap, coordinate conversion and step size in this class
    /// divides or multiplies by it.
    /// </summary>
    public static float SnapTo => 1f;
    /// <summary>
    /// Layers searched when a building registers; colliders found there that carry a
    /// replaceable-props component are told they are being replaced.
    /// </summary>
    public LayerMask replacementPropsLayer;

    [SerializeField]
    private ZS_SphereMesh radiusPrefab;
    [SerializeField]
    private DatabaseValueFloatNew repairToScoreMultiplier;
    /// <summary>
    /// Indexed by tier for colour and sprite; its length is also MaxTier.
    /// </summary>
    [SerializeField]
    private BuildingTier[] tierColours;
    /// <summary>
    /// Spawns a pooled sphere mesh from radiusPrefab and constrains it to the given parent at zero
    /// offset, turned 270 degrees about Y.
    /// </summary>
    public ZS_SphereMesh GetRadiusObject(Transform parent)
    {
        var prefab = ZS_GlobalPoolingSystem.SpawnPrefab<ZS_SphereMesh>(radiusPrefab);
        prefab.SetConstraintParent(parent, Vector3.zero, new Vector3(0, 270f, 0));
        return prefab;
    }

    /// <summary>
    /// Whether build mode may be entered now; starts true and changes only through UpdateEnterMode.
    /// </summary>
    private bool canEnterBuildMode = true;

    /// <summary>
    /// Counts registered buildings on every floor created so far, whereas buildingList covers only
    /// the current floor.
    /// </summary>
    public int BuildingCount()
    {
        var count = 0;
        foreach (var floor in floors)
        {
            count += floor.buildingList.Count;
        }
        return count;
    }

    /// <summary>
    /// Returns a floor's buildable rectangle in world XZ. Any negative index means the current
    /// floor, and an index past the end is logged and clamped. Once OnAwake has filled the cache,
    /// the cached rect is returned; before that, the rect is computed from the transforms and
    /// shifted by the modifiers.
    /// </summary>
    public Rect BuildableLimits(int index)
    {
        if (index < 0)
        {
            return BuildableLimits(ZS_GameManagerClient.Instance.LevelFloorIndex);
        }

        // With no boundaries configured, an empty Rect at the origin is returned; its zero width
        // and height make every coordinate fail IsWithinBoundaries.
        if (boundaries == null || boundaries.Length == 0)
        {
            DebugWrapper.LogException("There are no boundaries");
            return new Rect();
        }

        // An index past the end is clamped, so floor 4 with three boundaries uses boundaries[2].
        if (index < 0 || index >= boundaries.Length)
        {
            DebugWrapper.LogException($"The given index is invalid, index={index}, boundaries.Length={boundaries.Length}");
            index = Mathf.Clamp(index, 0, boundaries.Length - 1);
        }

        var boundary = boundaries[index];

        // A cache hit also skips the modifiers, because OnAwake stores the finished result with
        // the modifiers already applied.
        if (boundary.isCached)
        {
            return boundary.cachedRect;
        }

        var rect = GetBoundariesForMinMax(boundary.min, boundary.max);

        var centerOffset = Vector2.zero;

        if (boundary.modifiers != null)
        {
            foreach (var modifier in boundary.modifiers)
            {
                if (modifier.min == null || modifier.max == null)
                {
                    continue;
                }

                var modifiedRect = GetBoundariesForMinMax(modifier.min, modifier.max);
                // mR runs from the modifier's centre to the main centre. Only the remainder after
                // dividing by the cell size counts, and half of it is added: with mR.x = 2.5 and
                // SnapTo 1, 2.5 % 1 is 0.5, so the centre moves 0.25 on X. A negative mR keeps its
                // sign, and offsets from several modifiers add up.
                var mR = rect.center - modifiedRect.center;

                switch (modifier.alignment)
                {
                    case Boundaries.Modifiers.EAlignment.AlignX:
                        centerOffset += new Vector2((mR.x % SnapTo) * 0.5f, 0f);
                        break;
                    case Boundaries.Modifiers.EAlignment.AlignY:
                        centerOffset += new Vector2(0f, (mR.y % SnapTo) * 0.5f);
                        break;
                    case Boundaries.Modifiers.EAlignment.AlignXY:
                        centerOffset += new Vector2((mR.x % SnapTo) * 0.5f, (mR.y % SnapTo) * 0.5f);
                        break;
                }
            }
        }

        rect.center += centerOffset;
        return rect;
    }

    /// <summary>
    /// Builds a rect centred on the XZ midpoint of the two transforms, with width and depth rounded
    /// down to whole cells; their Y is ignored. With min at (0, 0, 0) and max at (10.6, 0, 7.3),
    /// the size becomes 10 by 7 and the rect spans x 0.3..10.3 and y 0.15..7.15, keeping the
    /// midpoint (5.3, 3.65).
    /// </summary>
    private Rect GetBoundariesForMinMax(Transform minTransform, Transform maxTransform)
    {
        var snapped = SnapTo;

        var min = minTransform.position;
        var max = maxTransform.position;

        var diff = max - min;
        var center = diff * 0.5f;

        var right = Mathf.Floor(diff.x / snapped) * snapped;
        var top = Mathf.Floor(diff.z / snapped) * snapped;

        var withRectangle = new Vector2(right * 0.5f, top * 0.5f);

        return new Rect(new Vector2(min.x + center.x, min.z + center.z) - withRectangle, withRectangle * 2f);
    }

    public Rect BuildableLimits()
    {
        return BuildableLimits(ZS_GameManagerClient.Instance.LevelFloorIndex);
    }

    /// <summary>
    /// Valid tiers run from 1 up to the number of tierColours entries.
    /// </summary>
    public int MinTier => 1;

    public int MaxTier => tierColours.Length;

    /// <summary>
    /// Fills each floor's cache once at startup. Each BuildableLimits call still sees isCached
    /// false, computes the full rect with modifiers, and the result is stored on the shared
    /// Boundaries object.
    /// </summary>
    protected override void OnAwake()
    {
        base.OnAwake();

        for (var i = 0; i < boundaries.Length; i++)
        {
            var boundary = boundaries[i];
            boundary.cachedRect = BuildableLimits(i);
            boundary.isCached = true;
        }
    }

    /// <summary>
    /// Merges the saved blocked cells before gameplay queries, unless a blocked-cell check has
    /// already done it.
    /// </summary>
    protected void Start()
    {
        EnsureBlockersApplied();
    }

    /// <summary>
    /// Editor helper that draws each floor's buildable area at the height of its min transform as
    /// three wire boxes: one cell smaller in red, exact size in green and one cell larger in blue.
    /// Floors missing either transform are skipped.
    /// </summary>
    protected void OnDrawGizmosSelected()
    {
        for (var i = 0; i < boundaries.Length; i++)
        {
            var boundary = boundaries[i];

            if (!boundary.min || !boundary.max)
            {
                continue;
            }

            var yValue = boundary.min.position.y;
            var area = BuildableLimits(i);

            var center = area.center;
            var centerTopDown = new Vector3(center.x, yValue, center.y);
            var width = area.width;
            var height = area.height;

            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(centerTopDown, new Vector3(width - 1, 1f, height - 1));
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(centerTopDown, new Vector3(width + 0, 1f, height + 0));
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(centerTopDown, new Vector3(width + 1, 1f, height + 1));
        }
    }

    #endregion

    #region Callbacks

    #region Callback Events

    /// <summary>
    /// Registers this manager for wave and elevator callbacks and gives the callback system
    /// OnCanEnterBuildMode so it can pass the current flag to a listener. OnDisable removes all
    /// four with the same arguments, keeping each registration paired with its removal.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        GlobalCallbackSystem.AddInitialState<ZS_IOnCanEnterBuildMode>(OnCanEnterBuildMode);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnWaveStatusChanged>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerEnterElevator>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnPlayerExitElevator>(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GlobalCallbackSystem.RemoveInitialState<ZS_IOnCanEnterBuildMode>(OnCanEnterBuildMode);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWaveStatusChanged>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerEnterElevator>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnPlayerExitElevator>(this);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    private void OnCanEnterBuildMode(ZS_IOnCanEnterBuildMode target)
    {
        target.OnCanEnterBuildMode(canEnterBuildMode);
    }

    /// <summary>
    /// Damage-feedback settings, exposed read-only through the properties below.
    /// </summary>
    [Header("Build Light Data")]
    [SerializeField]
    private float damageLength = 0.5f;

    [SerializeField]
    private Material buildingTakedamageMaterial;
    [SerializeField]
    private AnimationCurve damageIntensity;
    [SerializeField]
    private Color damageColour = Color.red;
    [SerializeField]
    private bool enableBuildLight = true;

    public Material BuildingTakedamageMaterial => buildingTakedamageMaterial;
    public float DamageLength => damageLength;
    public AnimationCurve DamageIntensity => damageIntensity;
    public Color DamageColour => damageColour;
    public bool EnableBuildLight => enableBuildLight;

    #endregion

    #endregion

    #region Find & Manage Buildings

    /// <summary>
    /// A cell is acceptable only if no building covers it, it is not blocked, and it lies inside
    /// the current floor's rectangle. All three checks use the current floor, and the first failing
    /// one returns false.
    /// </summary>
    public static bool CheckIfCoordinatesOkay(ZS_BuildingCoordinate buildingCoordinate)
    {
        if (DoesBuildingExist(buildingCoordinate))
        {
            return false;
        }

        if ((ZS_BuildingManager.Instance.IsBuildingBlocked(buildingCoordinate)))
        {
            return false;
        }

        if (!IsWithinBoundaries(buildingCoordinate))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Check if building exist at a Coordinate / Index
    /// </summary>
    /// <param name="coordinate"></param>
    /// <returns></returns>
    public static bool DoesBuildingExist(ZS_BuildingCoordinate coordinate)
    {
        // Only the current floor's map is consulted; with no manager instance every cell reports
        // as empty.
        var buildingManager = ZS_BuildingManager.Instance;

        if (buildingManager == null)
        {
            return false;
        }

        if ((buildingManager.buildingHashMap.ContainsKey(coordinate)))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Answers from the current floor's blocked set when floor is -1, otherwise from the clamped
    /// floor given. The saved blockers are merged first, so a query made before Start still sees
    /// them. Only -1 selects the current floor here; other negative values are clamped to floor 0.
    /// </summary>
    public bool IsBuildingBlocked(ZS_BuildingCoordinate coordinate, int floor = -1)
    {
        EnsureBlockersApplied();

        if (floor == -1)
        {
            return coordinatesBlocked.Contains(coordinate);
        }
        return GetNthFloor(floor).coordinatesBlocked.Contains(coordinate);
    }

    /// <summary>
    /// Static form taking world X and Z (passed as x and y). The cell is measured against the
    /// chosen floor's limits, and the result is false when no manager exists.
    /// </summary>
    public static bool IsBlockedWorldPosition(float x, float y, int floor = -1)
    {
        var buildingManager = ZS_BuildingManager.Instance;

        if (buildingManager == null)
        {
            return false;
        }
        var coordinate = GetBuildingCoordinatesFromLocation(new ZS_Vector3(x, 0f, y), floor);
        return buildingManager.IsBuildingBlocked(coordinate, floor);
    }

    /// <summary>
    /// Instance form of IsBlockedWorldPosition that measures coordinates against this manager
    /// rather than the singleton.
    /// </summary>
    public bool IsBlockedWorldPositionInstance(float x, float y, int floor = -1)
    {
        var coordinate = GetBuildingCoordinatesFromLocation(new ZS_Vector3(x, 0f, y), this, floor);
        return IsBuildingBlocked(coordinate, floor);
    }

    public BuildingLayout SaveLayout()
    {
        throw new Exception();
    }

    public void LoadLayout(BuildingLayout layout)
    {
        throw new Exception();
    }

    [Serializable]
    public struct BuildingTier
    {
        public Color colour;
        public Sprite sprite;
    }

    /// <summary>
    /// Get total cost to repair all Buildings
    /// </summary>
    /// <returns>Total Cost</returns>
    public static int TotalRepairCost(PlayerIdentity player)
    {
        if (ZS_BuildingManager.Instance == null)
        {
            DebugWrapper.LogException("There is no ZS_BuildingManager instance");
            return 0;
        }

        var totalCost = 0;
        // Sums repair costs for the current floor only. Null entries are removed while iterating,
        // and i-- makes the loop revisit the index that the next element moved into.
        var buildingList = ZS_BuildingManager.Instance.buildingList;
        for (var i = 0; i < buildingList.Count; i++)
        {
            var building = buildingList[i];
            if (building == null)
            {
                buildingList.RemoveAt(i--);
                continue;
            }

            totalCost += CalculateRepairCost(player, building);
        }

        return totalCost;
    }

    /// <summary>
    /// Get total cost to sell all Buildings
    /// </summary>
    /// <returns>Total Cost</returns>
    public static int TotalSellCost(PlayerIdentity player)
    {
        if (ZS_BuildingManager.Instance == null)
        {
            DebugWrapper.LogException("There is no ZS_BuildingManager instance");
            return 0;
        }

        var totalCost = 0;
        // Covers only the current floor's buildings, each priced by CalculateSellCost.
        foreach (var entry in ZS_BuildingManager.Instance.buildingList)
        {
            totalCost += CalculateSellCost(player, entry);
        }

        return totalCost;
    }

    /// <summary>
    /// Snaps the position to the grid for the placement's size and rotation, then sets its Y from
    /// the terrain according to the placement strategy.
    /// </summary>
    public static ZS_Vector3 SnappedPosition(ZS_Vector3 position, ZS_Placement placement, ZS_Vector3 rotation)
    {
        position = ZS_BuildingBase.Snap(position, rotation, placement.PlacementSize);
        return UpdateWithHeight(position, placement);
    }

    /// <summary>
    /// Overwrites only Y. PickLowest and PickHeighest sample the terrain over a width-by-depth area
    /// given by PlacementSize at X/Z, and Smooth samples a single point; any other strategy throws
    /// NotImplementedException.
    /// </summary>
    public static ZS_Vector3 UpdateWithHeight(ZS_Vector3 position, ZS_Placement placement)
    {
        switch (placement.PlacementStrategy)
        {
            case ZS_PlaceableObject.EPlacementStrategy.PickLowest:
            {
                var x = position.x;
                var y = position.z;
                var size = placement.PlacementSize;
                var width = size.x;
                var height = size.y;

                position.y = GetTerrainHeightLowest(x, y, width, height);
            }
                break;
            case ZS_PlaceableObject.EPlacementStrategy.PickHeighest:
            {
                var x = position.x;
                var y = position.z;
                var size = placement.PlacementSize;
                var width = size.x;
                var height = size.y;

                position.y = GetTerrainHeightHeighest(x, y, width, height);
            }
                break;
            case ZS_PlaceableObject.EPlacementStrategy.Smooth:
            {
                var x = position.x;
                var y = position.z;

                position.y = GetTerrainHeight(x, y);
            }
                break;
            default: throw new NotImplementedException(placement.PlacementStrategy.ToString());
        }

        return position;
    }

    public static bool IsWithinBoundaries(ZS_BuildingCoordinate coordinate)
    {
        // Checks against the current floor's rectangle; with no manager every coordinate counts as
        // outside.
        var buildingManager = ZS_BuildingManager.Instance;
        if (buildingManager == null)
        {
            return false;
        }

        return IsWithinBoundaries(buildingManager.BuildableLimits(), coordinate);
    }

    /// <summary>
    /// Coordinates are zero-based cell indices, so x must lie in 0..width-1 and y in 0..height-1;
    /// for a 10 by 7 rect, (9, 6) is inside and (10, 0) is not.
    /// </summary>
    private static bool IsWithinBoundaries(Rect area, ZS_BuildingCoordinate coordinate)
    {
        return coordinate.x >= 0 && !(coordinate.x >= area.width) && (coordinate.y >= 0 && !(coordinate.y >= area.height));
    }

    /// <summary>
    /// Claims every cell the building reports on the given floor. If any cell is already taken,
    /// nothing is changed, an error is logged, the building's transform is raised by one unit and
    /// false is returned. Otherwise the building joins the list, is mapped under each cell and
    /// added to its limit group, props under those cells are replaced, and the registered callback
    /// fires.
    /// </summary>
    public static bool RegisterBuilding(ZS_BuildingBase building, int floorIndex)
    {
        var buildingManager = ZS_BuildingManager.Instance;
        if (buildingManager == null)
        {
            return false;
        }

        var allowed = true;
        var floor = buildingManager.GetNthFloor(floorIndex);

        var hashMap = floor.buildingHashMap;

        // The whole set of cells is checked before any is written, so an overlapping building
        // never leaves part of its cells mapped.
        building.GetCoordinates(out var coordinates);
        for (var i = 0; i < coordinates.Length; i++)
        {
            var coordinate = coordinates[i];

            if (hashMap.ContainsKey(coordinate))
            {
                allowed = false;
                break;
            }
        }

        if (allowed)
        {
            var buildableLimits = buildingManager.BuildableLimits(floorIndex);
            var origin = buildableLimits.min;

            floor.buildingList.Add(building);

            var replacementsLayer = ZS_BuildingManager.Instance.replacementPropsLayer;
            for (var i = 0; i < coordinates.Length; i++)
            {
                var coordinate = coordinates[i];

                hashMap[coordinate] = building;

                var halfExtends = new Vector3(0.5f, 0.5f, 0.5f);
                var orientation = Quaternion.identity;
                // Cell centre in world space is the floor origin plus the cell index plus half a
                // cell, with Y taken from the terrain. For origin (0.3, 0.15) and cell (2, 4), the
                // box is centred at x 2.8, z 4.65 with half-extents of 0.5.
                var center = new Vector3(origin.x + coordinate.x + halfExtends.x, 0f, origin.y + coordinate.y + halfExtends.z);

                center.y = ZS_HeightInformation.Instance.GetTerrainHeight(center.x, center.z);

                // Triggers are included, so trigger-only props on the replacement layers are found
                // too; each one carrying ZS_IReplaceableProps is told it is being replaced.
                var colliders = Physics.OverlapBox(center, halfExtends, orientation, replacementsLayer, QueryTriggerInteraction.Collide);

                foreach (var replaceableProp in colliders)
                {
                    var replacement = replaceableProp.gameObject.GetComponent<ZS_IReplaceableProps>();
                    if (replacement != null)
                    {
                        replacement.BeingReplaced();
                    }
                }
            }
        }

        if (!allowed)
        {
            Debug.LogError("Tried registering the building, but the position is invalid = " + building);
            building.transform.position = building.transform.position + new ZS_Vector3(0f, 1f, 0f);
        }
        else
        {
            // Buildings without a limit asset are not grouped; for those with one, the group list
            // is created on first use.
            var limits = building.BuildingLimit;
            var buildingLimited = floor.buildingsLimited;
            if (limits != null)
            {
                if (!buildingLimited.TryGetValue(limits, out var targetList))
                {
                    targetList = new List<ZS_BuildingBase>();
                    buildingLimited[limits] = targetList;
                }
                targetList.Add(building);
            }
        }

        if (allowed)
        {
            // Listeners hear of the registration only after every map and list has been updated.
            if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingRegistered>.ShouldCall())
            {
                ZS_IOnBuildingRegisteredHelper.Call(building, floorIndex);
            }
        }

        return allowed;
    }

    /// <summary>
    /// Releases the building's cells on the given floor. It proceeds only when every reported cell
    /// is present in the map: it then removes the building from the list and its limit group
    /// (logging if it is missing from either), removes each cell key and fires the unregistered
    /// callback. A null building or a missing manager returns false with no changes.
    /// </summary>
    public static bool UnregisterBuilding(ZS_BuildingBase building, int floorIndex)
    {
        var buildingManager = ZS_BuildingManager.Instance;
        if (buildingManager == null)
        {
            return false;
        }

        if (building == null)
        {
            DebugWrapper.LogException("No idea how this could be null", DebugWrapper.ErrorSeverity.NonFatal);
            return false;
        }

        var allowed = true;
        var floor = buildingManager.GetNthFloor(floorIndex);

        var hashMap = floor.buildingHashMap;

        // Cells are recomputed from the building now, so it must report the same cells it was
        // registered with for its keys to be removed.
        building.GetCoordinates(out var coordinates);
        for (var i = 0; i < coordinates.Length; i++)
        {
            var coordinate = coordinates[i];

            if (!hashMap.ContainsKey(coordinate))
            {
                allowed = false;
                break;
            }
        }
        if (allowed)
        {
            if (floor.buildingList.Contains(building))
            {
                floor.buildingList.Remove(building);
            }
            else
            {
                DebugWrapper.LogException("The given building is not located within the floor.buildingList");
            }

            for (int i = 0, length = coordinates.Length; i < length; i++)
            {
                var coordinate = coordinates[i];
                hashMap.Remove(coordinate);
            }

            if (building.BuildingLimit != null && floor.buildingsLimited.TryGetValue(building.BuildingLimit, out var targetList))
            {
                if (targetList.Contains(building))
                {
                    targetList.Remove(building);
                }
                else
                {
                    DebugWrapper.LogException("The given building is not located within the floor.buildingsLimited");
                }
            }
        }

        if (allowed)
        {
            if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnBuildingUnregistered>.ShouldCall())
            {
                ZS_IOnBuildingUnregisteredHelper.Call(building, floorIndex);
            }
        }

        return allowed;
    }

    /// <summary>
    /// Gets the building at the given position, -1 means current floor
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public static ZS_BuildingBase GetBuildingAtPosition(ZS_Vector3 position)
    {
        // Converts the world position to a cell on the current floor and looks it up there;
        // returns null when no manager exists.
        return !ZS_BuildingManager.Instance ? null : GetBuildingAtCoordinates(GetBuildingCoordinatesFromLocation(position, -1));
    }

    /// <summary>
    /// Gets the building at the given coordinates
    /// </summary>
    /// <param name="coordinate"></param>
    /// <returns></returns>
    public static ZS_BuildingBase GetBuildingAtCoordinates(ZS_BuildingCoordinate coordinate)
    {
        var buildingManager = ZS_BuildingManager.Instance;
        if (!buildingManager)
        {
            return null;
        }

        ZS_BuildingBase building = null;

        // A multi-cell building is returned for any of its cells; only the current floor is
        // searched.
        if (buildingManager.buildingHashMap.TryGetValue(coordinate, out building))
        {
            return building;
        }

        return null;
    }

    /// <summary>
    /// Gets the Coordinates from the given world position, -1 means current floor
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public static ZS_BuildingCoordinate GetBuildingCoordinatesFromLocation(ZS_Vector3 position, ZS_BuildingManager instance, int floor = -1)
    {
        // Cell indices are measured from the centre of the rect's first cell and rounded, so each
        // cell spans half a cell either side of its centre. With limits starting at (0.3, 0.15),
        // world (3.9, 2.6) becomes (3.1, 1.95) after subtracting (0.8, 0.65) and rounds to cell
        // (3, 2). With no instance the origin is zero, and Mathf.Round sends exact halves to the
        // even neighbour.
        var snapped = SnapTo;
        var halfSnapped = snapped * 0.5f;

        ZS_Vector3 xz;
        if (instance != null)
        {
            var limits = instance.BuildableLimits(floor);
            xz = new ZS_Vector3(limits.xMin + halfSnapped, 0f, limits.yMin + halfSnapped);
        }
        else
        {
            xz = ZS_Vector3.zero;
        }

        position -= xz;

        return new ZS_BuildingCoordinate(Mathf.Round(position.x / snapped) * snapped,
            Mathf.Round(position.z / snapped) * snapped);
    }

    /// <summary>
    /// Gets the Coordinates from the given world position, -1 means current floor
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public static ZS_BuildingCoordinate GetBuildingCoordinatesFromLocation(ZS_Vector3 position, int floor = -1)
    {
        return GetBuildingCoordinatesFromLocation(position, ZS_BuildingManager.Instance, floor);
    }

    public static List<ZS_BuildingBase> GetCurrentBuildingList()
    {
        var buildingManager = ZS_BuildingManager.Instance;
        if (!buildingManager)
        {
            return new List<ZS_BuildingBase>();
        }

        // Returns the current floor's live list rather than a copy, so changes made by callers
        // alter the registry; with no manager a new empty list is returned.
        return buildingManager.buildingList;
    }

    /// <summary>
    /// Finds the nearest usable cell around a world position and returns that cell's world centre
    /// at the input height. The cell under the position is tested first, then rings of growing
    /// radius up to 100; if none is valid, the problem is logged and the input is returned
    /// unchanged.
    /// </summary>
    public static ZS_Vector3 GetValidPlayerPosition(ZS_Vector3 position)
    {
        var halfSnapped = SnapTo * 0.5f;

        ZS_Vector3 xz;
        if (ZS_BuildingManager.Instance != null)
        {
            var limits = ZS_BuildingManager.Instance.BuildableLimits();
            xz = new ZS_Vector3(limits.xMin + halfSnapped, 0f, limits.yMin + halfSnapped);
        }
        else
        {
            xz = ZS_Vector3.zero;
        }

        var coordinate = GetBuildingCoordinatesFromLocation(position, -1);
        var validCoordinate = IsValidPlayerLocation(coordinate, position.y, xz);
        var accepted = ZS_Vector3.zero;
        if (validCoordinate)
        {
            accepted = new ZS_Vector3(coordinate.x, position.y, coordinate.y);
        }

        var circleLevel = 1;

        while (!validCoordinate)
        {
            if (circleLevel > 100)
            {
                DebugWrapper.LogException("Couldn't find a valid player position within 100 units");
                return position;
            }

            // Ring k tests the rows k below and k above from x-k to x+k, the lower row first at
            // each x, then the side columns from y-k+1 to y+k-1, left before right. Ring 1
            // therefore covers the 8 neighbours and ring k covers 8k cells; the first valid cell
            // wins.
            for (var i = -circleLevel; i <= circleLevel; i++)
            {
                var option = new ZS_BuildingCoordinate(coordinate.x + i, coordinate.y - circleLevel);

                validCoordinate = IsValidPlayerLocation(option, position.y, xz);
                if (validCoordinate)
                {
                    accepted = new ZS_Vector3(option.x, position.y, option.y);
                    break;
                }

                option = new ZS_BuildingCoordinate(coordinate.x + i, coordinate.y + circleLevel);

                validCoordinate = IsValidPlayerLocation(option, position.y, xz);
                if (validCoordinate)
                {
                    accepted = new ZS_Vector3(option.x, position.y, option.y);
                    break;
                }
            }

            if (validCoordinate)
            {
                break;
            }

            for (var i = -circleLevel + 1; i <= circleLevel - 1; i++)
            {
                var option = new ZS_BuildingCoordinate(coordinate.x - circleLevel, coordinate.y + i);

                validCoordinate = IsValidPlayerLocation(option, position.y, xz);
                if (validCoordinate)
                {
                    accepted = new ZS_Vector3(option.x, position.y, option.y);
                    break;
                }

                option = new ZS_BuildingCoordinate(coordinate.x + circleLevel, coordinate.y + i);

                validCoordinate = IsValidPlayerLocation(option, position.y, xz);
                if (validCoordinate)
                {
                    accepted = new ZS_Vector3(option.x, position.y, option.y);
                    break;
                }
            }

            circleLevel++;
        }

        // The accepted value is a cell index; adding the first cell's centre turns it back into a
        // world position, so cell (3, 2) with origin (0.8, 0.65) gives x 3.8, z 2.65.
        accepted += xz;
        return accepted;
    }

    /// <summary>
    /// A cell is usable if the player manager, when present, puts its world centre inside the play
    /// area, no building on it restricts building near players, and it is not blocked on the
    /// current floor.
    /// </summary>
    private static bool IsValidPlayerLocation(ZS_BuildingCoordinate coordinate, float y, ZS_Vector3 corner)
    {
        var playerManager = ZS_PlayerManagerClient.Instance;
        if (playerManager != null && !playerManager.IsInPlayArea(new ZS_Vector3(coordinate.x + corner.x, y, coordinate.y + corner.z)))
        {
            return false;
        }

        var building = GetBuildingAtCoordinates(coordinate);
        return (building == null || !building.RestrictBuildingNearPlayer) && !ZS_BuildingManager.Instance.coordinatesBlocked.Contains(coordinate);
    }

    #endregion

    #region Helper methods

    public static int MinTierLevel()
    {
        // Without a manager the fallbacks are 0 for the minimum tier and 1 for the maximum.
        var manager = ZS_BuildingManager.Instance;
        if (!manager)
        {
            return 0;
        }

        return manager.MinTier;
    }

    public static int MaxTierLevel()
    {
        var manager = ZS_BuildingManager.Instance;
        if (!manager)
        {
            return 1;
        }

        return manager.MaxTier;
    }

    public static Sprite TierSprite(ZS_PlaceableObject.EPlaceableTier placeableTier)
    {
        var manager = ZS_BuildingManager.Instance;
        if (!manager)
        {
            return null;
        }

        // The enum value is used directly as the array index, so it must be below the length of
        // tierColours.
        return manager.tierColours[(int)placeableTier].sprite;
    }

    public static Color TierColour(int buildingTier)
    {
        var manager = ZS_BuildingManager.Instance;
        if (!manager)
        {
            // Indexes tierColours directly by tier number; without a manager a fixed fallback
            // colour is returned instead.
            return new Color(255f, 192, 203);
        }

        return manager.tierColours[buildingTier].colour;
    }

    /// <summary>
    /// Thin wrappers over the height-information singleton, which must exist when these are called.
    /// </summary>
    public static float GetTerrainHeight(float x, float y)
    {
        return ZS_HeightInformation.Instance.GetTerrainHeight(x, y);
    }

    public static float GetTerrainHeightLowest(float x, float y, float width, float height)
    {
        return ZS_HeightInformation.Instance.GetTerrainHeightLowest(x, y, width, height);
    }

    public static float GetTerrainHeightHeighest(float x, float y, float width, float height)
    {
        return ZS_HeightInformation.Instance.GetTerrainHeightHeighest(x, y, width, height);
    }

    #endregion


    #region Callbacks

    #region Elevators

    void ZS_IOnPlayerEnterElevator.OnPlayerEnterElevator(ZS_PlayerControl player, ZS_ElevatorSystemLift lift)
    {
        // Only the local player's own elevator entry turns build mode off; other players and
        // players without a character control are ignored.
        if (player == null)
        {
            return;
        }

        var characterControl = player.CharacterControl;
        if (characterControl == null)
        {
            return;
        }
        if (characterControl.Owner.IsCurrent)
        {
            UpdateEnterMode(false);
        }
    }

    void ZS_IOnPlayerExitElevator.OnPlayerExitElevator(ZS_PlayerControl player, ZS_ElevatorSystemLift lift)
    {
        if (player == null)
        {
            return;
        }

        var characterControl = player.CharacterControl;
        if (characterControl == null)
        {
            return;
        }
        // On exit the flag returns to whatever the current wave state allows, so leaving an
        // elevator mid-wave keeps build mode off.
        if (characterControl.Owner.IsCurrent)
        {
            UpdateEnterMode(CanEnterBuildMode(ZS_WaveSystemClient.Instance.CurrentWaveState));
        }
    }

    #endregion

    void ZS_IOnWaveStatusChanged.OnWaveStatusChanged(
        int currentWave, int nextWave,
        EWaveState previousWaveStatus, EWaveState waveStatus
    )
    {
        // Each wave change recomputes the flag from the new state and broadcasts it if it changed.
        var enter = CanEnterBuildMode(waveStatus);
        UpdateEnterMode(enter);
    }

    /// <summary>
    /// Only BuildPhase allows building; the three start and wave states forbid it, and any other
    /// state throws NotImplementedException, so a new EWaveState value needs a case here.
    /// </summary>
    private static bool CanEnterBuildMode(EWaveState status)
    {
        switch (status)
        {
            case EWaveState.BuildPhase:
                return true;
            case EWaveState.StartOfTheGame:
            case EWaveState.StartingWavePhase:
            case EWaveState.WavePhase:
                return false;
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Broadcasts only on an actual change, to build-mode and shop listeners alike, so repeated
    /// calls with the same value are silent.
    /// </summary>
    private void UpdateEnterMode(bool canEnter)
    {
        if (canEnterBuildMode != canEnter)
        {
            canEnterBuildMode = canEnter;
            if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnCanEnterBuildMode>.ShouldCall())
            {
                ZS_IOnCanEnterBuildModeHelper.Call(canEnterBuildMode);
            }

            if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnCanShowShop>.ShouldCall())
            {
                ZS_IOnCanShowShopHelper.Call(canEnterBuildMode);
            }
        }
    }

    #endregion

    #region Actions

    #region Sell Actions

    /// <summary>
    /// Get the Sell Cost for a building
    /// </summary>
    /// <param name="building"></param>
    /// <returns></returns>
    public static int CalculateSellCost(PlayerIdentity player, ZS_BuildingBase building)
    {
        // The price comes entirely from the building's own CalculateSellCost.
        return building.CalculateSellCost();
    }

    /// <summary>
    /// Called when an building is being sold
    /// </summary>
    /// <param name="player"></param>
    /// <param name="building"></param>
    public bool SellBuilding(ZS_ConnectedPlayerObject player, ZS_BuildingBase building)
    {
        var cost = CalculateSellCost(player.PlayerIdentity, building);
        // A negative price rejects the sale; a price of zero still sells and pays nothing.
        if (cost < 0)
        {
            return false;
        }
        OnSellBuilding(player, building, new ZS_ResourceCash(cost));
        return true;
    }

    /// <summary>
    /// Sells at the building's own price without the negative-price check that SellBuilding
    /// applies.
    /// </summary>
    protected void OnSellBuilding(ZS_ConnectedPlayerObject player, ZS_BuildingBase building)
    {
        OnSellBuilding(player, building, new ZS_ResourceCash(CalculateSellCost(player.PlayerIdentity, building)));
    }

    /// <summary>
    /// Pays the player before the building removes itself through SellBuilding.
    /// </summary>
    protected virtual void OnSellBuilding(ZS_ConnectedPlayerObject player, ZS_BuildingBase building, ZS_ResourceCash cost)
    {
        ZS_GameManagerClient.Instance.CashAdd(player, cost, EAttackType.Direct);
        building.SellBuilding();
    }

    /// <summary>
    /// Sells all the active buildings.
    /// </summary>
    public bool SellAllBuildings(ZS_ConnectedPlayerObject player)
    {
        var sold = false;
        // Everything is sold only in offline matchmaking; online, nothing is sold and false is
        // returned.
        if (PlatformIntegrationBase.Matchmaking.IsOffline)
        {
            var buildingList = ZS_BuildingManager.Instance.buildingList;
            for (int i = 0; i < buildingList.Count; i++)
            {
                var building = buildingList[i];
                if (SellBuilding(player, building))
                {
                    sold = true;
                    i--; // account for the removing of a building
                }
            }
        }

        return sold;
    }

    #endregion

    #region Build Actions

    /// <summary>
    /// Corner and plain builds share BuildBuildingInternal and differ only in the corner flag,
    /// which decides the placement status that BuildBuilding demands.
    /// </summary>
    public void UserBuildBuildingCorner(ZS_ConnectedPlayerObject player, ZS_Placement placementPrefab, ZS_Vector3 position, ZS_Vector3 rotation, int floorIndex, int waveBuiltOn)
    {
        BuildBuildingInternal(player, placementPrefab, position, rotation, true, floorIndex, waveBuiltOn);
    }

    public void UserBuildBuilding(ZS_ConnectedPlayerObject player, ZS_Placement placementPrefab, ZS_Vector3 position, ZS_Vector3 rotation, int floorIndex, int waveBuiltOn)
    {
        BuildBuildingInternal(player, placementPrefab, position, rotation, false, floorIndex, waveBuiltOn);
    }

    /// <summary>
    /// Both ends of a dragged line are flattened, snapped and given terrain height, the rotation is
    /// snapped, and the unit price is multiplied by instanceCount, so a unit cost of 20 for 6
    /// pieces charges 120. A null player is priced as the invalid identity.
    /// </summary>
    public void UserBuildSpecial(ZS_ConnectedPlayerObject player, ZS_Placement placementPrefab, ZS_Vector3 rotation, ZS_Vector3 from, ZS_Vector3 to, int instanceCount, int floorIndex, int waveBuiltOn)
    {
        from.y = 0f;
        from = SnappedPosition(from, placementPrefab, rotation);

        to.y = 0f;
        to = SnappedPosition(to, placementPrefab, rotation);

        rotation = ZS_BuildingBase.SnapRotation(rotation);

        var cost = placementPrefab.CostToBuild(player != null ? player.PlayerIdentity : PlayerIdentity.kInvalidPlayerIdentity) * instanceCount;
        OnBuildSpecialBuilding(
            player, placementPrefab, rotation,
            from, to, ZS_MultiplayerPrefabContainer.GetPrefabID(placementPrefab),
            ZS_InstanceID.GetCurrentPlayerID(), floorIndex, cost, instanceCount, waveBuiltOn);
    }

    private void BuildBuildingInternal(ZS_ConnectedPlayerObject player, ZS_Placement placementPrefab,
        ZS_Vector3 position, ZS_Vector3 rotation, bool corner, int floorIndex, int waveBuiltOn)
    {
        // Y is zeroed before snapping so the terrain strategy sets the height rather than the
        // caller's value.
        position.y = 0f;
        position = SnappedPosition(position, placementPrefab, rotation);

        rotation = ZS_BuildingBase.SnapRotation(rotation);

        var cost = placementPrefab.CostToBuild(player != null ? player.PlayerIdentity : PlayerIdentity.kInvalidPlayerIdentity);
        OnBuildBuilding(
            player, placementPrefab, position, rotation, corner,
            ZS_MultiplayerPrefabContainer.GetPrefabID(placementPrefab),
            ZS_InstanceID.GetCurrentPlayerID(), floorIndex, cost, waveBuiltOn);
    }

    /// <summary>
    /// Refuses when the known player cannot afford the cost; otherwise it builds and only then
    /// charges through OnBuildingBuilt, so a failed build costs nothing. When GetPlayer finds no
    /// player, the cash check is skipped.
    /// </summary>
    protected virtual bool OnBuildBuilding(
        ZS_ConnectedPlayerObject player, ZS_Placement placementPrefab, ZS_Vector3 position, ZS_Vector3 rotation, bool corner,
        NetworkedPrefabID prefabID, ZS_InstanceID instanceID, int floorIndex, ZS_ResourceCash cost, int waveBuiltOn)
    {
        var connectedPlayer = ZS_GameManagerClient.Instance.GetPlayer(player);
        if (connectedPlayer != null && connectedPlayer.cash < cost)
        {
            return false;
        }

        if (!BuildBuilding(player, placementPrefab, position, rotation, corner, prefabID, instanceID, floorIndex, cost, true, waveBuiltOn))
        {
            return false;
        }

        OnBuildingBuilt(player, cost);
        return true;
    }

    protected virtual bool OnBuildSpecialBuilding(
        ZS_ConnectedPlayerObject player, ZS_Placement placementPrefab, ZS_Vector3 rotation,
        ZS_Vector3 from, ZS_Vector3 to,
        NetworkedPrefabID prefabID, ZS_InstanceID instanceID,
        int floorIndex, ZS_ResourceCash cost, int instanceCount, int waveBuiltOn)
    {
        var connectedPlayer = ZS_GameManagerClient.Instance.GetPlayer(player);
        if (connectedPlayer != null && connectedPlayer.cash < cost)
        {
            return false;
        }

        if (!BuildBuildingSpecial(player, placementPrefab, rotation, from, to, prefabID, instanceID, floorIndex, cost, true,
            instanceCount, waveBuiltOn))
        {
            return false;
        }

        OnBuildingBuilt(player, cost);
        return true;
    }

    /// <summary>
    /// Instantiates the placement only when the status matches the requested kind:
    /// CanUpgradeIntoCorner for corners, CanBuild otherwise. The placeable is then set up with its
    /// prefab ID, instance ID and owner, has its maximum health scaled by the stronger-buildings
    /// skill, records the money spent and the wave, and is placed last.
    /// </summary>
    protected bool BuildBuilding(ZS_ConnectedPlayerObject player, ZS_Placement placement,
        ZS_Vector3 position, ZS_Vector3 rotation, bool corner, NetworkedPrefabID prefabID, ZS_InstanceID instanceID,
        int floorIndex, ZS_ResourceCash cost, bool checkPlayerRestrictions, int waveBuiltOn)
    {
        if (placement == null)
        {
            DebugWrapper.LogException("placement is null");
            return false;
        }

        ZS_PlaceableObject placeable;

        // checkPlayerRestrictions passes straight through, so callers can skip the
        // player-proximity test.
        var status = GetPlacementStatus(placement, position, rotation, checkPlayerRestrictions);
        if (corner)
        {
            if (status == EBuildableStatus.CanUpgradeIntoCorner)
            {
                placeable = placement.InstantiateCorner(ZS_EFaction.Human, position, rotation, floorIndex);
                placeable.IsCorner = true;
            }
            else
            {
                Debug.LogWarning($"The status doesn't match the current building, got {status} but expected {EBuildableStatus.CanUpgradeIntoCorner}");
                return false;
            }
        }
        else
        {
            if (status == EBuildableStatus.CanBuild)
            {
                placeable = placement.Instantiate(ZS_EFaction.Human, position, rotation, floorIndex);
            }
            else
            {
                Debug.LogWarning($"The status doesn't match the current building, got {status} but expected {EBuildableStatus.CanBuild}");
                return false;
            }
        }

        if (placeable == null)
        {
            DebugWrapper.LogException("Failed to actually place a placement");
            return false;
        }

        var ownerPlayerIdentity = player == null ? PlayerIdentity.kInvalidPlayerIdentity : player.PlayerIdentity;
        placeable.Setup(prefabID, instanceID, ownerPlayerIdentity);
        var strongerMultiplier = skillBuildingsStronger.Value(ownerPlayerIdentity);
        // A multiplier of exactly 1 leaves health untouched; 1.5 on a building with 200 maximum
        // health raises it to 300.
        if (strongerMultiplier != 1f)
        {
            var health = placeable.GetComponent<ZS_Health>();
            if (health != null)
            {
                health.SetMaxHealth(health.MaxHealth * strongerMultiplier);
            }
        }
        placeable.MoneySpent = cost;
        placeable.WaveBuiltOn = waveBuiltOn;
        // Place runs only after Setup and after the cost and wave fields are set, so whatever it
        // triggers sees a fully prepared object.
        placeable.Place();
        return true;
    }

    /// <summary>
    /// Same sequence as BuildBuilding for a dragged line: the whole line must report CanBuild, and
    /// the result is marked as a corner.
    /// </summary>
    protected bool BuildBuildingSpecial(ZS_ConnectedPlayerObject player, ZS_Placement placement,
        ZS_Vector3 rotation, ZS_Vector3 from, ZS_Vector3 to, NetworkedPrefabID prefabID, ZS_InstanceID instanceID,
        int floorIndex, ZS_ResourceCash cost, bool checkPlayerRestrictions, int instanceCount, int waveBuiltOn)
    {
        if (placement == null)
        {
            DebugWrapper.LogException("placement is null");
            return false;
        }

        ZS_PlaceableObject placeable;

        var status = GetPlacementSpecialStatus(placement, from, to, instanceCount, checkPlayerRestrictions);
        if (status == EBuildableStatus.CanBuild)
        {
            placeable = placement.InstantiateSpecial(ZS_EFaction.Human, rotation, from, to, instanceCount, floorIndex);
            placeable.IsCorner = true;
        }
        else
        {
            Debug.LogWarning($"The status doesn't match the current building, got {status} but expected {EBuildableStatus.CanUpgradeIntoCorner}");
            return false;
        }

        if (placeable == null)
        {
            DebugWrapper.LogException("Failed to actually place a placement");
            return false;
        }

        var ownerPlayerIdentity = player == null ? PlayerIdentity.kInvalidPlayerIdentity : player.PlayerIdentity;
        placeable.Setup(prefabID, instanceID, ownerPlayerIdentity);
        var strongerMultiplier = skillBuildingsStronger.Value(ownerPlayerIdentity);
        if (strongerMultiplier != 1f)
        {
            var health = placeable.GetComponent<ZS_Health>();
            if (health != null)
            {
                health.SetMaxHealth(health.MaxHealth * strongerMultiplier);
            }
        }
        placeable.MoneySpent = cost;
        placeable.WaveBuiltOn = waveBuiltOn;
        placeable.Place();
        return true;
    }

    /// <summary>
    /// Charges the player; a build with a null player is not charged.
    /// </summary>
    protected virtual void OnBuildingBuilt(ZS_ConnectedPlayerObject player, ZS_ResourceCash cost)
    {
        if (player != null)
        {
            ZS_GameManagerClient.Instance.CashRemove(player, cost, EAttackType.Direct);
        }
    }

    #endregion

    #region Placement check methods

    /// <summary>
    /// Rejects the line when fewer limited slots remain than pieces requested, then walks from from
    /// to to in one-unit steps over the whole-unit length, including both ends. From x 0 to x 3.7
    /// gives length 3 and checks x 0, 1, 2, 3; equal ends check only from. Each step must pass the
    /// proximity test when asked and CheckIfCoordinatesOkay on the current floor.
    /// </summary>
    public static EBuildableStatus GetPlacementSpecialStatus(ZS_Placement placement, ZS_Vector3 from, ZS_Vector3 to, int amount, bool checkPlayerRestrictions = true)
    {
        if (ZS_BuildingManager.Instance.GetRemainingPlacementLimits(placement.BuildingLimit) < amount)
        {
            return EBuildableStatus.CantBuild;
        }

        var diff = to - from;
        var normalized = diff.normalized;
        var length = (int)diff.magnitude;

        for (var i = 0; i <= length; i++)
        {
            var position = from + normalized * i;

            if (checkPlayerRestrictions)
            {
                if (placement.RestrictNearPlayer && !ZS_PlayerManagerClient.Instance.CanBuild(position))
                {
                    return EBuildableStatus.CantBuild;
                }
            }

            if (!CheckIfCoordinatesOkay(GetBuildingCoordinatesFromLocation(position)))
            {
                return EBuildableStatus.CantBuild;
            }
        }

        return EBuildableStatus.CanBuild;
    }

    /// <summary>
    /// Checks in order: player proximity when requested, the placement's building limit, then
    /// normal validity. A corner upgrade is tried only when normal placement fails, so CanBuild
    /// wins over CanUpgradeIntoCorner.
    /// </summary>
    public static EBuildableStatus GetPlacementStatus(ZS_Placement placement, ZS_Vector3 position, ZS_Vector3 eulerAngles, bool checkPlayerRestrictions = true)
    {
        if (checkPlayerRestrictions)
        {
            if (placement.RestrictNearPlayer && !ZS_PlayerManagerClient.Instance.CanBuild(position))
            {
                return EBuildableStatus.CantBuild;
            }
        }

        if (placement.BuildingLimit != null && ZS_BuildingManager.Instance.IsPlacementLimited(placement))
        {
            return EBuildableStatus.CantBuild;
        }

        if (placement.IsPlacementValid(position, eulerAngles))
        {
            return EBuildableStatus.CanBuild;
        }

        if (placement.CanTurnIntoCorner(position, eulerAngles))
        {
            return EBuildableStatus.CanUpgradeIntoCorner;
        }

        return EBuildableStatus.CantBuild;
    }

    #endregion

    #region Limits

    /// <summary>
    /// True once the current floor already holds at least MaxCount units of the placement's limit;
    /// no placement or no limit means unlimited.
    /// </summary>
    public bool IsPlacementLimited(ZS_Placement placement)
    {
        if (placement == null)
        {
            return false;
        }

        var limits = placement.BuildingLimit;

        if (limits == null)
        {
            return false;
        }

        var max = limits.MaxCount;
        if (BuildingsPlaced(limits) >= max)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// No limit returns int.MaxValue so any requested amount fits; otherwise the result is MaxCount
    /// minus what is placed on the current floor, and it goes negative if more than MaxCount are
    /// placed.
    /// </summary>
    public int GetRemainingPlacementLimits(ZS_BuildingLimit limits)
    {
        if (limits == null)
        {
            return int.MaxValue;
        }

        var max = limits.MaxCount;

        var placed = 0;

        if (limits != null)
        {
            placed = BuildingsPlaced(limits);
        }

        return max - placed;
    }

    /// <summary>
    /// Special draggable buildings count by their piece count and others count as one, so two plain
    /// walls and one dragged line of 5 count as 7. Only the current floor is counted.
    /// </summary>
    public int BuildingsPlaced(ZS_BuildingLimit limits)
    {
        var found = 0;
        if (buildingsLimited.TryGetValue(limits, out var targetList))
        {
            foreach (var building in targetList)
            {
                if (building.PlacementPrefab.IsSpecialDraggable)
                {
                    found += building.SpecialCount;
                }
                else
                {
                    found++;
                }
            }
        }
        return found;
    }

    #endregion

    #region Repairs

    /// <summary>
    /// Repair the the building instance with the modifier
    /// </summary>
    /// <param name="player"></param>
    /// <param name="building"></param>
    /// <param name="modifier"></param>
    /// <returns>If was able to repair the cost</returns>
    public bool RepairBuilding(ZS_ConnectedPlayerObject player, ZS_BuildingBase building, float modifier)
    {
        // The integer repair cost is scaled by the fraction to repair, so a cost of 40 at 0.25
        // gives 10. Fully repaired buildings cost 0 and are refused, as is a player without enough
        // cash.
        var cost = CalculateRepairCost(player.PlayerIdentity, building) * modifier;
        if (cost <= 0f)
        {
            return false;
        }

        if (ZS_GameManagerClient.Instance.GetPlayer(player).cash < cost)
        {
            return false;
        }

        OnRepairBuilding(player, building, new ZS_ResourceCash(cost), modifier);
        return true;
    }

    /// <summary>
    /// True while OnRepairAllBuilding repairs building by building, so OnRepairBuilding leaves
    /// scoring to the bulk path.
    /// </summary>
    private bool isRepairingAll;

    protected virtual void OnRepairBuilding(ZS_ConnectedPlayerObject player, ZS_BuildingBase building, ZS_ResourceCash cost, float perc)
    {
        if (ZS_GameManagerClient.Instance.CashRemove(player, cost, EAttackType.Direct))
        {
            building.Repair(perc);
            var connectedPlayer = ZS_GameManagerClient.Instance.GetPlayer(player);
            if (connectedPlayer != null && !isRepairingAll)
            {
                // Score is the spent amount, capped by the player's cash as read after CashRemove,
                // times the repair score multiplier.
                var meter = Mathf.Min(connectedPlayer.cash, cost) * repairToScoreMultiplier;
                ZS_GameManagerClient.Instance.ScoreAdd(player, new ZS_Score(meter), EAttackType.Direct, false);
            }
        }
    }

    /// <summary>
    /// Repair all the stored buildings
    /// </summary>
    /// <returns></returns>
    public bool RepairAllBuildings(ZS_ConnectedPlayerObject player)
    {
        var gameManager = ZS_GameManagerClient.Instance;
        if (gameManager == null)
        {
            DebugWrapper.LogException("The current game manager is null");
            return false;
        }

        var currentPlayer = gameManager.CurrentPlayer;
        if (currentPlayer == null)
        {
            DebugWrapper.LogException("The current player is null");
            return false;
        }

        if (player == null)
        {
            DebugWrapper.LogException("The current connected player object is null");
            return false;
        }

        var playerIdentity = player.PlayerIdentity;


        // The current player's cash gates the bulk repair; with none, nothing is repaired and
        // false is returned.
        var cash = currentPlayer.cash;
        if (cash <= (ZS_ResourceCash)0f)
        {
            return false;
        }

        var broken = false;

        // The return value reports whether any building on the current floor needed repair; the
        // repair pass below runs either way.
        foreach (var b in ZS_BuildingManager.Instance.buildingList)
        {
            if (CalculateRepairCost(playerIdentity, b) > 0)
            {
                broken = true;
                break;
            }
        }

        // Add to Skulls earned
        OnRepairAllBuilding(player);

        return broken;
    }

    /// <summary>
    /// Fixes all the stored/spawned buildings
    /// </summary>
    protected virtual void OnRepairAllBuilding(ZS_ConnectedPlayerObject player)
    {
        var gameManager = ZS_GameManagerClient.Instance;
        if (gameManager == null)
        {
            DebugWrapper.LogException("The current game manager is null");
            return;
        }

        var currentPlayer = gameManager.CurrentPlayer;
        if (currentPlayer == null)
        {
            DebugWrapper.LogException("The current player is null");
            return;
        }

        if (player == null)
        {
            DebugWrapper.LogException("The current connected player object is null");
            return;
        }

        var playerIdentity = player.PlayerIdentity;
        var cash = currentPlayer.cash;

        var totalCost = 0;

        // Get all the Health Totals for buildings
        foreach (var building in ZS_BuildingManager.Instance.buildingList)
        {
            totalCost += CalculateRepairCost(playerIdentity, building);
        }

        // If cash is not enough, then the amount of reduction that needs to be made.
        var reducedModifier = 1f;
        // When cash falls short, every building is repaired by the same fraction: with 50 cash and
        // a 200 total, each gets 0.25 of its missing repair at 0.25 of its cost.
        if (totalCost > cash)
        {
            reducedModifier = (float)cash / totalCost;
        }

        // Score for the whole pass is granted once, on the amount that can actually be paid.
        var meter = Mathf.Min(cash, totalCost) * repairToScoreMultiplier;

        // Add to Skulls earned
        ZS_GameManagerClient.Instance.ScoreAdd(player, new ZS_Score(meter), EAttackType.Direct, false);

        // Repair and modify each building
        isRepairingAll = true;
        // The finally block clears isRepairingAll even if a repair throws, so later single repairs
        // score again.
        try
        {
            OnRepairAllBuilding(player, reducedModifier);
        }
        finally
        {
            isRepairingAll = false;
        }
    }

    /// <summary>
    /// Repair all the stored buildings
    /// </summary>
    /// <returns></returns>
    protected virtual bool OnRepairAllBuilding(ZS_ConnectedPlayerObject player, float perc)
    {
        var repaired = false;
        // Each building is charged and repaired through RepairBuilding with the shared fraction; a
        // building with no cost, or one reached after cash runs out, is skipped without stopping
        // the loop.
        foreach (var building in ZS_BuildingManager.Instance.buildingList)
        {
            if (RepairBuilding(player, building, perc))
            {
                repaired = true;
            }
        }

        return repaired;
    }

    /// <summary>
    /// Get the cost of repairs
    /// </summary>
    /// <returns></returns>
    public static int CalculateRepairCost(PlayerIdentity player, ZS_BuildingBase building)
    {
        if (building == null)
        {
            DebugWrapper.LogException("There is no building instance provided");
            return 0;
        }

        if (ZS_BuildingManager.Instance == null)
        {
            DebugWrapper.LogException("There is no ZS_BuildingManager instance");
            return 0;
        }

        // Rounds down after applying the player's cheaper-repair multiplier, so a cost of 37 at
        // 0.8 gives 29.6 and becomes 29.
        return Mathf.FloorToInt(building.CalculateRepairCost() * ZS_BuildingManager.Instance.skillBuildingsCheaperRepair.Value(player));
    }

    #endregion

    #endregion
}
