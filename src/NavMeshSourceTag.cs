/*
 * Keeps one static registry of NavMesh build inputs gathered from tagged objects. OnEnable adds
 * modifier volumes on the tagged object, plus mesh filters, box colliders and mesh colliders on it
 * and its active children, each paired with the object's NavMeshModifier. OnDisable removes them
 * again. Collect turns the registry into NavMeshBuildSource values in a caller-owned list and
 * skips entries whose component has been destroyed. AgentTypeId is read only at registration, so
 * it must be set before tagged objects enable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[DefaultExecutionOrder(-200)]
public class NavMeshSourceTag : MonoBehaviour
{
    /// <summary>
    /// Shared by every tag instance. A component under two nested tags is added once per tag.
    /// </summary>
    static List<Source> sSources = new List<Source>();

    /// <summary>
    /// Read only in OnEnable. Changing it later does not re-filter entries that are already
    /// registered.
    /// </summary>
    public static int AgentTypeId;

    /// <summary>
    /// Records whether OnEnable added entries, so OnDisable removes nothing for objects that were
    /// filtered out.
    /// </summary>
    bool registered;

    /// <summary>
    /// A tagged union: sourceType picks which one of the four component fields is set, and the
    /// other three stay null. Each Is overload matches on both the kind and the exact reference, so
    /// removal only hits entries for that one component.
    /// </summary>
    private struct Source
    {
        enum ESourceType
        {
            MeshFilter,
            ModifierVolume,
            BoxCollider,
            MeshCollider,
        }

        ESourceType sourceType;
        NavMeshModifier modifier;

        MeshFilter meshFilter;
        NavMeshModifierVolume modifierVolume;
        BoxCollider boxCollider;
        MeshCollider meshCollider;

        public Source(MeshFilter source, NavMeshModifier modifier)
        {
            this.modifier = modifier;

            sourceType = ESourceType.MeshFilter;
            meshFilter = source;
            modifierVolume = null;
            boxCollider = null;
            meshCollider = null;
        }

        public Source(NavMeshModifierVolume source, NavMeshModifier modifier)
        {
            this.modifier = modifier;

            sourceType = ESourceType.ModifierVolume;
            meshFilter = null;
            modifierVolume = source;
            boxCollider = null;
            meshCollider = null;
        }

        public Source(BoxCollider source, NavMeshModifier modifier)
        {
            this.modifier = modifier;

            sourceType = ESourceType.BoxCollider;
            meshFilter = null;
            modifierVolume = null;
            boxCollider = source;
            meshCollider = null;
        }
        public Source(MeshCollider source, NavMeshModifier modifier)
        {
            this.modifier = modifier;

            sourceType = ESourceType.MeshCollider;
            meshFilter = null;
            modifierVolume = null;
            boxCollider = null;
            meshCollider = source;
        }

        public bool Is(MeshFilter source) => sourceType == ESourceType.MeshFilter && source == meshFilter;
        public bool Is(NavMeshModifierVolume source) => sourceType == ESourceType.ModifierVolume && source == modifierVolume;
        public bool Is(BoxCollider source) => sourceType == ESourceType.BoxCollider && source == boxCollider;
        public bool Is(MeshCollider source) => sourceType == ESourceType.MeshCollider && source == meshCollider;

        /// <summary>
        /// Uses Unity's overloaded null comparison, which is also true for destroyed components.
        /// This lets Collect skip entries whose component was destroyed before OnDisable removed
        /// it.
        /// </summary>
        public bool IsValid()
        {
            switch (sourceType)
            {
                case ESourceType.MeshFilter:
                    if (meshFilter == null)
                        return false;
                    break;
                case ESourceType.ModifierVolume:
                    if (modifierVolume == null)
                        return false;
                    break;
                case ESourceType.BoxCollider:
                    if (boxCollider == null)
                        return false;
                    break;
                case ESourceType.MeshCollider:
                    if (meshCollider == null)
                        return false;
                    break;
                default:
                    throw new NotImplementedException(sourceType.ToString());
            }
            return true;
        }

        /// <summary>
        /// Replaces navSource completely. For mesh filters, box colliders and mesh colliders, the
        /// area comes from the tag's modifier only when it is present and overrides the area;
        /// otherwise the area is 0.
        /// </summary>
        public void Update(ref NavMeshBuildSource navSource)
        {
            switch (sourceType)
            {
                case ESourceType.MeshFilter:
                    navSource = new NavMeshBuildSource()
                    {
                        shape = NavMeshBuildSourceShape.Mesh,
                        sourceObject = meshFilter.sharedMesh,
                        transform = meshFilter.transform.localToWorldMatrix,
                        area = modifier && modifier.overrideArea ? modifier.area : 0, 
                        component = meshFilter
                    };
                    break;
                case ESourceType.ModifierVolume:
                    {
                        // The center is moved to world space and the size is scaled by the
                        // absolute lossy scale, and the matrix uses unit scale so the scale is not
                        // applied twice. For example, size (1,2,1) with lossy scale (2,-1,3) gives
                        // (2,2,3). Unlike the other kinds, the area here comes from the volume
                        // itself.
                        Vector3 p = modifierVolume.transform.TransformPoint(modifierVolume.center);
                        Vector3 scale = modifierVolume.transform.lossyScale;
                        Vector3 size = new Vector3(modifierVolume.size.x * Mathf.Abs(scale.x), modifierVolume.size.y * Mathf.Abs(scale.y), modifierVolume.size.z * Mathf.Abs(scale.z));

                        navSource = new NavMeshBuildSource()
                        {
                            shape = NavMeshBuildSourceShape.ModifierBox,
                            transform = Matrix4x4.TRS(p, modifierVolume.transform.rotation, Vector3.one),
                            size = size,
                            area = modifierVolume.area,
                            component = modifierVolume
                        };
                    }
                    break;
                case ESourceType.BoxCollider:
                    {
                        Vector3 p = boxCollider.transform.TransformPoint(boxCollider.center);
                        Vector3 scale = boxCollider.transform.lossyScale;
                        Vector3 size = new Vector3(boxCollider.size.x * Mathf.Abs(scale.x), boxCollider.size.y * Mathf.Abs(scale.y), boxCollider.size.z * Mathf.Abs(scale.z));

                        navSource = new NavMeshBuildSource()
                        {
                            shape = NavMeshBuildSourceShape.Box,
                            transform = Matrix4x4.TRS(p, boxCollider.transform.rotation, Vector3.one),
                            size = size,
                            area = modifier && modifier.overrideArea ? modifier.area : 0,
                            component = boxCollider
                        };
                    }
                    break;
                case ESourceType.MeshCollider:
                    navSource = new NavMeshBuildSource()
                    {
                        shape = NavMeshBuildSourceShape.Mesh,
                        sourceObject = meshCollider.sharedMesh,
                        transform = meshCollider.transform.localToWorldMatrix,
                        area = modifier && modifier.overrideArea ? modifier.area : 0,
                        component = meshCollider
                    };
                    break;
                default:
                    throw new NotImplementedException(sourceType.ToString());
            }
        }
    }
    KeyValuePair<T, NavMeshModifier> CreatePair<T>(T val, NavMeshModifier mod)
    {
        return new KeyValuePair<T, NavMeshModifier>(val, mod);
    }

    protected void OnEnable()
    {
        // navModifier may be null. In that case every entry added below stores null, and Update
        // gives area 0.
        var navModifier = GetComponent<NavMeshModifier>();
        // False when a modifier on this object either doesn't affect AgentTypeId or ignores it from
        // the build; such objects add no sources.
        registered = !(navModifier != null && (!navModifier.AffectsAgentType(AgentTypeId) || (navModifier.ignoreFromBuild && navModifier.AffectsAgentType(AgentTypeId))));
        if (!registered)
            return;

        // Volumes are read only from this object, while the other kinds include active children,
        // since GetComponentsInChildren without true skips inactive ones.
        var modifierVolumes = GetComponents<NavMeshModifierVolume>();
        if (modifierVolumes != null)
            foreach (var modifierVolume in modifierVolumes)
                sSources.Add(new Source(modifierVolume, navModifier));

        var meshfilters = GetComponentsInChildren<MeshFilter>();
        if (meshfilters != null && meshfilters.Length > 0)
            foreach (var meshfilter in meshfilters)
                sSources.Add(new Source(meshfilter, navModifier));

        var boxColliders = GetComponentsInChildren<BoxCollider>();
        if (boxColliders != null && boxColliders.Length > 0)
            foreach (var boxCollider in boxColliders)
                sSources.Add(new Source(boxCollider, navModifier));

        var meshColliders = GetComponentsInChildren<MeshCollider>();
        if (meshColliders != null && meshColliders.Length > 0)
            foreach (var meshCollider in meshColliders)
                sSources.Add(new Source(meshCollider, navModifier));
    }
    protected void OnDisable()
    {
        if (!registered)
            return;

        var navModifier = GetComponent<NavMeshModifier>();
        if (navModifier != null && navModifier.ignoreFromBuild)
            return;

        var modifierVolumes = GetComponents<NavMeshModifierVolume>();
        if (modifierVolumes != null)
            foreach (var modifierVolume in modifierVolumes)
                sSources.RemoveAll(source => source.Is(modifierVolume));

        // Passing true includes inactive children, so children deactivated since OnEnable are
        // still found. RemoveAll drops every entry for the component, including entries added by
        // another tag.
        var meshfilters = GetComponentsInChildren<MeshFilter>(true);
        if (meshfilters != null && meshfilters.Length > 0)
            foreach (var meshfilter in meshfilters)
                sSources.RemoveAll(source => source.Is(meshfilter));

        var boxColliders = GetComponentsInChildren<BoxCollider>(true);
        if (boxColliders != null && boxColliders.Length > 0)
            foreach (var boxCollider in boxColliders)
                sSources.RemoveAll(source => source.Is(boxCollider));

        var meshColliders = GetComponentsInChildren<MeshCollider>(true);
        if (meshColliders != null && meshColliders.Length > 0)
            foreach (var meshCollider in meshColliders)
                sSources.RemoveAll(source => source.Is(meshCollider));
    }

    /// <summary>
    /// Reuses the caller's list. It resizes the list to the number of valid entries, then
    /// overwrites the slots in order. For example, five entries with the third one destroyed give a
    /// count of 4. Entries 0 and 1 fill slots 0 and 1, entry 2 is skipped, and entries 3 and 4 fill
    /// slots 2 and 3.
    /// </summary>
    public static void Collect(ref List<NavMeshBuildSource> _sources)
    {
        var trueCount = 0;
        foreach (var source in sSources)
        {
            if (source.IsValid())
                trueCount++;
        }

        if (_sources.Count != trueCount)
        {
            // Raising the capacity first means the Adds below do not reallocate more than once.
            if (_sources.Capacity < trueCount)
                _sources.Capacity = trueCount;

            // It does not matter which slots are removed, because every remaining slot is
            // overwritten in the loop below.
            while (_sources.Count > trueCount)
                _sources.RemoveAt(0);

            {
                var remainingCount = trueCount - _sources.Count;
                for (int i = 0; i < remainingCount; i++)
                    _sources.Add(new NavMeshBuildSource());
            }
        }

        // Counts the invalid entries seen so far. Each later entry shifts down by that many slots,
        // which keeps the valid ones packed from index 0.
        var sourcesStaggered = 0;
        for (int i = 0; i < sSources.Count; i++)
        {
            if (!sSources[i].IsValid())
            {
                sourcesStaggered++;
                continue;
            }

            NavMeshBuildSource navSource = new NavMeshBuildSource();

            sSources[i].Update(ref navSource);

            _sources[i - sourcesStaggered] = navSource;
        }
    }
}
