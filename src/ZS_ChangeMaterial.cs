/*
 * Swaps a set of renderers between their original materials, captured in Start, and one target
 * material. EnableOriginalMaterials tracks which set is showing and skips swaps that would change
 * nothing, so Start has to run before any swap.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_ChangeMaterial : ZS_MonoBehaviour
{
    [SerializeField]
    private Material targetMaterial;
    [SerializeField]
    private Renderer[] toAffect;

    /// <summary>
    /// Each renderer paired with the material array it had at Start, used to restore it.
    /// </summary>
    private KeyValuePair<Renderer, Material[]>[] originalMaterials;

    private bool showingOriginalMaterial = true;

    protected void Start()
    {
        originalMaterials = new KeyValuePair<Renderer, Material[]>[toAffect.Length];
        for (int i = 0; i < originalMaterials.Length; i++)
        {
            // Reading Renderer.materials gives this renderer its own material instances, and those
            // are what get restored.
            var pair = new KeyValuePair<Renderer, Material[]>(toAffect[i], toAffect[i].materials);
            originalMaterials[i] = pair;
        }
    }

    public void SetOriginialMaterial()
    {
        for (int i = 0; i < originalMaterials.Length; i++)
        {
            var pair = originalMaterials[i];
            pair.Key.materials = pair.Value;
        }
    }

    public void SetTargetMaterial()
    {
        for (int i = 0; i < originalMaterials.Length; i++)
        {
            var pair = originalMaterials[i];
            // Shrinks multi-material renderers to one slot so no original material is left on
            // other submeshes; a renderer with three materials ends up holding only the target.
            if (pair.Key.materials.Length != 1)
            {
                pair.Key.materials = new Material[1];
            }
            pair.Key.material = targetMaterial;
        }
    }

    public void EnableOriginalMaterials(bool enableOriginal)
    {
        // Calls that request the state already showing return without touching any renderer.
        if (enableOriginal == showingOriginalMaterial)
            return;

        showingOriginalMaterial = enableOriginal;

        if (showingOriginalMaterial)
        {
            SetOriginialMaterial();
        }
        else
        {
            SetTargetMaterial();
        }
    }

    public void ToggleMaterial()
    {
        EnableOriginalMaterials(!showingOriginalMaterial);
    }
}
