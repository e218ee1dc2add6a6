/*
 * Abstract minimap marker that follows a health object, hides itself when that object dies, and
 * shows its sprite only on its assigned floor. A blip registers for level-change callbacks while
 * enabled, and only blips with alwaysShowBlip set join the shared static list. Initialise must run
 * after spawning to hook up health, set the height offset and optionally set the floor. Subclasses
 * supply the transform that SetLocalPosition and SetPosition move.
 */
using System.Collections.Generic;
using static GlobalCallbackSystem;
using UnityEngine;

/// <summary>
/// Base class intended to be used as a marker on a minimap
/// </summary>
public abstract class ZS_MinimapBlip : ZS_PoolObject, ZS_IOnChangeHealth, ZS_IOnLevelIndexChanged
{
    /// <summary>
    /// Shared by every blip and created on first use by CommonParent; Unity's overloaded null check
    /// makes the getter recreate it if the object was destroyed.
    /// </summary>
    private static GameObject sCommonParent;
    private ZS_Health health;
    /// <summary>
    /// Sentinel for "no floor assigned"; a blip holding it stays visible whatever the current level
    /// is.
    /// </summary>
    private const int kInvalidFloorIndex = int.MinValue;

    [SerializeField]
    protected float blipDuration = 1f;

    [SerializeField]
    private bool alwaysShowBlip = true;

    //Used to adjust the zOffset of the blip
    private float zOffset;

    [SerializeField]
    protected SpriteRenderer blipRenderer;

    /// <summary>
    /// Only the three-argument Initialise writes this, so the two-argument overload leaves the
    /// floor as it was.
    /// </summary>
    private int floorIndex = kInvalidFloorIndex;

    /// <summary>
    /// Holds the enabled always-shown blips; MinimapBlips hands out this same list, not a copy.
    /// </summary>
    private static List<ZS_MinimapBlip> sMinimapBlips = new List<ZS_MinimapBlip>();

    /// <summary>
    /// Transform moved by both positioning methods, which may differ from this object's own
    /// transform.
    /// </summary>
    protected abstract Transform BlipTransform();

    public static GameObject CommonParent
    {
        get
        {
            if (sCommonParent == null)
            {
                sCommonParent = new GameObject("MinimapBlips");
            }
            return sCommonParent;
        }
    }

    public static List<ZS_MinimapBlip> MinimapBlips { get { return sMinimapBlips; } }

    public bool AlwaysShowBlip { get { return alwaysShowBlip; } }

    protected override void OnValidate()
    {
        base.OnValidate();

        // Editor-time sync to the first SpriteRenderer on this object or its children; it becomes
        // null if there is none.
        var r = GetComponentInChildren<SpriteRenderer>();
        if (blipRenderer != r)
        {
            blipRenderer = r;
        }
    }

    protected void OnEnable()
    {
        if (alwaysShowBlip)
        {
            sMinimapBlips.Add(this);
        }

        Vector3 pos = transform.localPosition;
        pos.y = 0.0001f;
        transform.localPosition = pos;

        CallbackSystemHelperBase<ZS_IOnLevelIndexChanged>.Register(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (alwaysShowBlip)
        {
            sMinimapBlips.Remove(this);
        }

        // health stays null until Initialise runs, so a blip disabled before initialising has no
        // health callback to remove.
        if (health != null)
        {
            health.OnHealthChanged.Unregister(this);
        }
        CallbackSystemHelperBase<ZS_IOnLevelIndexChanged>.Unregister(this);
    }

    public void Initialise(ZS_Health health, int floorIndex, float offset)
    {
        this.floorIndex = floorIndex;
        Initialise(health, offset);
    }

    public void Initialise(ZS_Health health, float offset)
    {
        zOffset = offset;

        if (health == null)
        {
            Debug.LogError("Null health object passed in", this);
        }
        else
        {
            // Snaps the blip to the tracked object once; later movement comes only from the
            // positioning methods.
            transform.position = health.transform.position;
        }

        this.health = health;
        health.OnHealthChanged.Register(this);
    }

    /// <summary>
    /// Reads the tracked object's live world position, so Initialise must have run first.
    /// </summary>
    public Vector3 GetCurrentPositions()
    {
        return health.transform.position;
    }

    public void SetLocalPosition(float x, float z)
    {
        // zOffset becomes the local height; e.g. x 3, z -1 with offset 0.2 gives local position
        // (3, 0.2, -1).
        BlipTransform().localPosition = new Vector3(x, zOffset, z);
    }

    public void SetPosition(ZS_Vector2 v)
    {
        // The 2D vector's y maps to world z, and the height is this object's world y plus zOffset.
        BlipTransform().position = new Vector3(v.x, transform.position.y + zOffset, v.y);
    }

    public virtual void SetColour(Color colour)
    {
    }

    #region ZS_IOnChangeHealth Implementation

    /// <inheritdoc />
    void ZS_IOnChangeHealth.OnChangeHealth(ZS_ConnectedPlayerObject player, ZS_Health targetHealth, bool isDead, ZS_Vector3 direction, float damage, float healthFrom, float healthTo, EDamageType damageType, GameObject ownerObject, OnHealthChangeInfo info)
    {
        if (isDead)
        {
            // Deactivating runs OnDisable, which drops the blip from the list and removes both
            // callbacks.
            gameObject.SetActive(false);
        }
    }

    #endregion ZS_IOnChangeHealth Implementation

    #region ZS_IOnLevelIndexChanged Implementation

    /// <inheritdoc />
    void ZS_IOnLevelIndexChanged.OnLevelIndexChanged(int before, int after)
    {
        // Example: floorIndex 2 and the level changes to 3, so the renderer is hidden; changing
        // back to 2 shows it again. Only the renderer toggles, so the blip stays in the shared
        // list.
        bool enable = floorIndex == kInvalidFloorIndex || floorIndex == after;
        this.blipRenderer.enabled = enable;
    }

    #endregion ZS_IOnLevelIndexChanged Implementation
}
