/*
 * Holds each building type's tuning in a shared asset. The ZS_BuildingConstData component, which
 * ZS_BuildingBase derives from, references one asset and exposes its fields as read-only
 * properties, converting localised strings, database values and vectors to the types callers use.
 * Instances built from the same asset therefore share all these settings. The radius display
 * values are virtual and default to zero, so only subclasses that override them show a radius.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "building_const_data.asset", menuName = "ZombieSurival/Building Const Data")]
public class ZS_BuildingConstDataContainer : SharedScriptableObject
{
    public LocalisedString buildingName;
    public LocalisedString buildingTooltipDescription;
    public ZS_PlaceableObject.EPlaceableTier buildingTier;
    public Sprite previewSprite;
    public DatabaseValueFloat pathfindingWeight;
    public DatabaseValueInt costToBuild;
    public bool clickToDrag;
    public bool followDragDirection;
    /// <summary>
    /// The y component is the building height. Gizmos and the nav volume size read this value, not
    /// buildingSize.
    /// </summary>
    public Vector3 buildingPhysicalSize;
    public Vector2 buildingPhysicalOffset;
    public MeshRenderer prefabHealthState;

    public ZS_BuildingLimit buildingLimit;

    public bool radiusShownNeeded;

    /**
     * Following properties are just constant values but we probably don't want other to see it
     * (Since they are mainly just tweaks)
     **/

    [Tooltip("Determine if the given building will appear on the building bar")]
    public bool buildingEnabled = true;
    /// <summary>
    /// Grid footprint used by Snap and GetCoordinates, with x along local X and y along local Z,
    /// before the yaw rotation.
    /// </summary>
    public Vector2 buildingSize = Vector2.one;
    public bool shouldShowStatus = true;
    public bool rotateable = true;
    public bool restrictBuildingNearPlayer = true;
    public bool shouldDoDamageIndicator = true;
}

public class ZS_BuildingConstData : ZS_PlaceableObject
{
    [SerializeField]
    private ZS_BuildingConstDataContainer buildingConstData;

    public override ZS_WorldElement.EElementType ElementType()
    {
        return ZS_WorldElement.EElementType.Building;
    }

    public bool BuildingEnabled
    {
        get { return buildingConstData.buildingEnabled; }
    }

    public string BuildingName
    {
        get { return buildingConstData.buildingName; }
    }

    /// <summary>
    /// Returns the localisation key, whereas BuildingName returns the translated text.
    /// </summary>
    public string BuildingNameRaw
    {
        get { return buildingConstData.buildingName.Key; }
    }

    public string BuildingTooltipDescription
    {
        get { return buildingConstData.buildingTooltipDescription; }
    }

    public EPlaceableTier BuildingTier
    {
        get { return buildingConstData.buildingTier; }
    }

    public Sprite GetPreviewSprite
    {
        get { return buildingConstData.previewSprite; }
    }

    public float PathfindingWeight
    {
        get { return buildingConstData.pathfindingWeight; }
    }

    public virtual Vector2 BuildingSize
    {
        get
        {
            return buildingConstData.buildingSize;
        }
    }

    public ZS_ResourceCash CostToBuild
    {
        get
        {
            // Wraps the database cost in a new cash value on each read.
            return new ZS_ResourceCash(buildingConstData.costToBuild);
        }
    }

    public bool ShouldShowStatus
    {
        get
        {
            return buildingConstData.shouldShowStatus;
        }
    }

    public bool CanDragToBuild
    {
        get
        {
            return buildingConstData.clickToDrag;
        }
    }

    public bool CanRoate
    {
        get
        {
            return buildingConstData.rotateable;
        }
    }

    public bool FollowDragDirection
    {
        get
        {
            return buildingConstData.followDragDirection;
        }
    }

    public ZS_Vector3 BuildingPhysicalSize
    {
        get { return buildingConstData.buildingPhysicalSize; }
    }

    public float BuildingHeight
    {
        // Taken from the physical size, not from the grid footprint.
        get { return buildingConstData.buildingPhysicalSize.y; }
    }

    public ZS_Vector2 BuildingPhysicalOffset
    {
        get
        {
            return buildingConstData.buildingPhysicalOffset;
        }
    }

    protected MeshRenderer PrefabHealthState
    {
        get { return buildingConstData.prefabHealthState; }
    }

    public bool RestrictBuildingNearPlayer
    {
        get { return buildingConstData.restrictBuildingNearPlayer; }
    }

    public bool ShouldDoDamageIndicator
    {
        get { return buildingConstData.shouldDoDamageIndicator; }
    }

    public ZS_BuildingLimit BuildingLimit
    {
        get { return buildingConstData.buildingLimit; }
    }

    public bool RadiusShownNeeded
    {
        get { return buildingConstData.radiusShownNeeded; }
    }

    /// <summary>
    /// These three radius values default to zero, and only subclasses that show a radius override
    /// them.
    /// </summary>
    public virtual float RadiusShownMinAngle
    {
        get { return 0.0f; }
    }

    public virtual float RadiusShownMaxAngle
    {
        get { return 0.0f; }
    }

    public virtual float RadiusShownDistance
    {
        get { return 0.0f; }
    }
}
