/*
 * Swaps a mesh renderer's materials between a normal list and a dissolve list for one floor of a
 * level. While enabled, the component is registered with a helper that broadcasts a flag and a
 * floor index. It switches to the dissolve materials only when the flag is set and the index
 * matches its configured level, and to the normal materials otherwise. The last applied set is
 * remembered so repeated broadcasts do not reassign materials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Random = UnityEngine.Random;

[DisallowMultipleComponent]
public class ZS_MallLevelShaderSwapper : ZS_MonoBehaviour, ZS_IMallLevelShaderSwapperEnable
{
    #region Serialised Variables

#pragma warning disable 649
    [SerializeField] [HideInInspector] private CachedComponent<MeshRenderer> meshRenderer;

    [SerializeField] private List<Material> normalMats;

    [SerializeField] private List<Material> dissolvedMats;

    [SerializeField] private int levelToActive;
#pragma warning restore 649

    #endregion

    #region Public Properties

    private MeshRenderer MeshRenderer => meshRenderer.GetComponent;

    #endregion

    #region Private Members

    /// <summary>
    /// Starts as Normal, the enum's default, so an early request for normal materials skips the
    /// assignment and the renderer keeps the materials it already has.
    /// </summary>
    private ECurrentMaterials currentMaterial;

    #endregion

    public ZS_MallLevelShaderSwapper()
    {
        // Builds the cached renderer lookup when the component is constructed; the flag arguments
        // are interpreted by CachedComponent.
        meshRenderer = new CachedComponent<MeshRenderer>(this, default(ESourceOfCachedComponent), true, true, false, false);
    }

    #region Unity Methods

    protected void OnEnable()
    {
        // Registering on enable and unregistering on disable means a disabled swapper misses
        // broadcasts and keeps its current materials.
        ZS_IMallLevelShaderSwapperEnableHelper.Register(this);
    }

    protected void OnDisable()
    {
        ZS_IMallLevelShaderSwapperEnableHelper.Unregister(this);
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        UpdateMaterials();

        // Logs one error for each null entry in dissolvedMats; normalMats is not checked here.
        foreach (Material m in dissolvedMats)
        {
            if (m == null)
            {
                DebugWrapper.LogException("The given material is null, it should not be", this);
            }
        }
    }

    [ContextMenu("UpdateMaterials")]
    private void UpdateMaterials()
    {
    }

    private static Material GetDissolveMaterial(Material material)
    {
        return null;
    }

    #endregion

    /// <summary>
    /// Swaps the materials on this component to use the dissolve material and disable shadows
    /// </summary>
    /// <param name="shouldEnable"></param>
    public void Enable(bool shouldEnable)
    {
        //Wanting dissolve
        if (shouldEnable)
        {
            if (currentMaterial != ECurrentMaterials.Dissolve)
            {
                currentMaterial = ECurrentMaterials.Dissolve;
                // ToArray copies the list, and the assignment replaces the renderer's whole
                // material array at once.
                MeshRenderer.materials = dissolvedMats.ToArray();
            }
        }

        //Wanting normal
        else
        {
            if (currentMaterial != ECurrentMaterials.Normal)
            {
                currentMaterial = ECurrentMaterials.Normal;
                MeshRenderer.materials = normalMats.ToArray();
            }
        }
    }

    void ZS_IMallLevelShaderSwapperEnable.MallLevelShaderSwapperEnable(bool shouldEnable, int index)
    {
        // Every swapper receives the same broadcast, and only one whose levelToActive equals the
        // index dissolves; for example, with index 2, a swapper for level 1 returns to normal.
        Enable(shouldEnable && levelToActive == index);
    }

    private enum ECurrentMaterials
    {
        Normal,
        Dissolve
    }
}
