/*
 * The build-mode preview of a placeable object. Awake clones the material once per instance and
 * gives it to every child mesh renderer, so CanBuild can tint the whole preview with a single
 * color change. When highlights are enabled, Start adds a highlight scaled to the footprint.
 * Subclasses supply size, cost, rules and instantiation. Cost is scaled by the player's building
 * skill bonus and, for special-draggable placements, by the minimum drag distance. Preview-image
 * and edit-panel calls go to PlaceableObjectPrefab.
 */
using System;
using UnityEngine;

public abstract class ZS_Placement : ZS_PoolObject
{
    public abstract Sprite GetPreviewSprite { get; }

    [SerializeField]
    private Material prefabMaterial;
    [SerializeField]
    private ZS_PrefabGameObject highlightGameObject;
    /// <summary>
    /// Per-instance copy of prefabMaterial, so tinting one preview leaves the asset and other
    /// previews unchanged.
    /// </summary>
    private Material sharedMaterial;
    private MeshRenderer[] childrenMeshRenderers;

    [SerializeField]
    private bool isSpecialDraggable;
    [SerializeField]
    [ConditionalEnable("isSpecialDraggable", true)]
    private int minSpecialDragDistance;
    [SerializeField]
    [ConditionalEnable("isSpecialDraggable", true)]
    private int maxSpecialDragDistance;

    protected override void Awake()
    {
        base.Awake();

        sharedMaterial = UnityEngine.Object.Instantiate(prefabMaterial);

        // true includes inactive children, so hidden meshes are tinted too.
        childrenMeshRenderers = GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer mesh in childrenMeshRenderers)
        {
            mesh.material = this.sharedMaterial;
        }
    }

    protected void Start()
    {
        // Only instantiate the display stuff if highlights can be shown
        if (CommonGameSettings<ZS_GameSettings>.Instance.enableBuildingPlacementHighlights)
        {
            GameObject highlight = UnityEngine.Object.Instantiate(this.highlightGameObject.prefab, this.transform);
            // Footprint x becomes scale x, height becomes y, and footprint y becomes z; for
            // example, size (2, 3) with height 1.5 gives scale (2, 1.5, 3).
            highlight.transform.localScale = new ZS_Vector3(this.PlacementSize.x, this.PlacementHeight, this.PlacementSize.y);
        }
    }

    public virtual bool RadiusShownNeeded
    {
        get { return false; }
    }

    public virtual float RadiusShownMinAngle
    {
        get { return 0; }
    }
    public virtual float RadiusShownMaxAngle
    {
        get { return 0; }
    }
    public virtual float RadiusShownDistance
    {
        get { return 0; }
    }

    public abstract float PlacementHeight
    {
        get;
    }
    public abstract Vector2 PlacementSize
    {
        get;
    }
    public abstract ZS_PlaceableObject.EPlaceableTier PlacementTier
    {
        get;
    }
    public abstract string PlacementName
    {
        get;
    }
    public abstract string PlacementDescription
    {
        get;
    }
    public abstract string PlacementTooltipDescription
    {
        get;
    }
    public abstract bool CanDragToBuild
    {
        get;
    }
    protected abstract ZS_ResourceCash CostToBuildInternal
    {
        get;
    }
    public ZS_ResourceCash CostToBuildRaw
    {
        get { return this.CostToBuildInternal; }
    }

    /// <summary>
    /// The cost with the player's building skill bonus applied.
    /// </summary>
    public ZS_ResourceCash CostToBuild(PlayerIdentity player)
    {
        ZS_ResourceCash currentCost = this.CostToBuildInternal;

        // Check for some bonuses
        float bonus = SingletonBase<ZS_BuildingManager>.Instance.SkillBuildingsCheaperBuy(player);

        return currentCost * bonus;
    }

    public ZS_ResourceCash CostToBuildMinimum(PlayerIdentity player)
    {
        ZS_ResourceCash buildCostZero = this.CostToBuild(player);
        if (this.IsSpecialDraggable)
        {
            // A special-draggable placement costs at least its minimum drag length; for example,
            // 80 per unit with a minimum of 3 gives 240.
            buildCostZero = buildCostZero * this.MinSpecialDragDistance;
        }
        return buildCostZero;
    }

    public abstract bool CanRoate
    {
        get;
    }
    public abstract bool BuildingEnabled
    {
        get;
    }

    public virtual ZS_PlaceableObject InstantiateSpecial(ZS_EFaction human, ZS_Vector3 rotation, ZS_Vector3 from, ZS_Vector3 to, int count, int floorIndex)
    {
        throw new NotImplementedException();
    }

    public ZS_PlaceableObject.EPlacementStrategy PlacementStrategy
    {
        get { return this.PlaceableObjectPrefab.PlacementStrategy; }
    }

    public void CanBuild(EBuildableStatus buildStatus)
    {
        // Only RGB changes and alpha is kept. Red means the spot can't be built on, green means it
        // can, and blue means it can upgrade into a corner. Any other status throws.
        Color newColor = sharedMaterial.color;
        Color currentColor = newColor;

        switch (buildStatus)
        {
            case EBuildableStatus.CantBuild:
                newColor.r = 1f;
                newColor.g = 0f;
                newColor.b = 0f;
                break;
            case EBuildableStatus.CanBuild:
                newColor.r = 0f;
                newColor.g = 1f;
                newColor.b = 0f;
                break;
            case EBuildableStatus.CanUpgradeIntoCorner:
                newColor.r = 0f;
                newColor.g = 0f;
                newColor.b = 1f;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Skips the material write when the color is already set.
        if (newColor != currentColor)
        {
            sharedMaterial.color = newColor;
        }
    }

    public void UpdatePrefabInfo()
    {
        // Only this forward checks for a null prefab; EditPanel and the preview-image calls use it
        // directly.
        if (this.PlaceableObjectPrefab != null)
        {
            this.PlaceableObjectPrefab.UpdatePrefabInfo();
        }
    }

    public virtual ZS_PlaceableObject InstantiateCorner(ZS_EFaction owningFaction, ZS_Vector3 worldPosition, ZS_Vector3 eularAngles, int floorIndex)
    {
        throw new NotImplementedException();
    }
    public virtual bool EditPanel(bool show)
    {
        return this.PlaceableObjectPrefab.EditPanel(show);
    }

    public virtual void SavePreviewImage()
    {
        this.PlaceableObjectPrefab.SavePreviewImage();
    }

    public virtual void UpdatePreviewImage()
    {
        this.PlaceableObjectPrefab.UpdatePreviewImage();
    }

    public abstract ZS_PlaceableObject PlaceableObjectPrefab
    {
        get;
    }
    public abstract bool RestrictNearPlayer
    {
        get;
    }
    public abstract ZS_BuildingLimit BuildingLimit
    {
        get;
    }
    public abstract bool CanRotateTowardsDragDirection
    {
        get;
    }

    public bool IsSpecialDraggable
    {
        get { return this.isSpecialDraggable; }
    }
    public int MinSpecialDragDistance
    {
        get { return this.minSpecialDragDistance; }
    }
    public int MaxSpecialDragDistance
    {
        get { return this.maxSpecialDragDistance; }
    }
    public virtual void SetSpecialPositions(ZS_Vector3 from, ZS_Vector3 to)
    {
    }
    public virtual void ResetSpecialPositions(float displacement)
    {
    }

    public abstract ZS_PlaceableObject Instantiate(ZS_EFaction owningFaction, ZS_Vector3 worldPosition, ZS_Vector3 eularAngles, int floorIndex);
    public abstract bool IsPlacementValid(ZS_Vector3 position, ZS_Vector3 eularAngles);
    public abstract bool CanTurnIntoCorner(ZS_Vector3 position, ZS_Vector3 eularAngles);
    public abstract bool IsPlacementAllowed(PlayerIdentity playerIdentity);
}
