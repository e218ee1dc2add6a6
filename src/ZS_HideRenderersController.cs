/*
 * Records every child renderer with its starting shadow mode. Hiding switches them to ShadowsOnly,
 * and restoring puts the recorded mode back. Hide and restore requests are counted, so overlapping
 * hiders can share one controller.
 */
using UnityEngine;
using ZS;

public class ZS_HideRenderersController : ZS_MonoBehaviour
{
    [System.Serializable]
    struct RendererStruct
    {
        public Renderer renderer;
        public UnityEngine.Rendering.ShadowCastingMode startingCastingMode;

        public void Assign(Renderer r)
        {
            renderer = r;
            startingCastingMode = r.shadowCastingMode;
        }
    }

    [SerializeField]
    [ReadOnly]
    RendererStruct[] renderers;

    /// <summary>
    /// Hides subtract one and restores add one, and renderers show while it is zero or more. For
    /// example, two hides take it to -2; one restore gives -1, still hidden; the second gives 0,
    /// shown again.
    /// </summary>
    int refCount;

    protected bool ShouldEnable { get { return refCount >= 0; } }

    protected override void OnValidate()
    {
        base.OnValidate();

        var bDirty = false;

        var testList = GetComponentsInChildren<Renderer>();
        var numRenderers = testList.Length;

        // Rebuilds when the child count changed, the order differs, or a renderer's current mode
        // no longer matches its recorded one.
        if (renderers == null || testList.Length != renderers.Length)
        {
            bDirty = true;
        }
        else
        {
            for (var i = 0; i < numRenderers; i++)
            {
                if (testList[i] != renderers[i].renderer || renderers[i].renderer.shadowCastingMode != renderers[i].startingCastingMode)
                {
                    bDirty = true;
                    break;
                }
            }
        }

        if (bDirty)
        {
            UpdateList(testList);
        }
    }

    void UpdateList(Renderer[] list)
    {
        var count = list.Length;
        renderers = new RendererStruct[count];

        for(var i = 0; i < count; i++)
        {
            renderers[i].Assign(list[i]);
        }
    }

    [ContextMenu("ForceUpdate")]
    public void UpdateRendererList()
    {
        UpdateList(GetComponentsInChildren<Renderer>());
    }

    public void EnableRenderers(bool shouldEnable)
    {
        refCount += shouldEnable ? 1 : -1;

        EnableRenderersInternal(ShouldEnable);
    }

    protected virtual void EnableRenderersInternal(bool shouldEnable)
    {
        if (shouldEnable)
        {
            var numRenderers = renderers.Length;
            for (var i = 0; i < numRenderers; i++)
            {
                // Renderers destroyed since the list was built are skipped.
                if (renderers[i].renderer == null)
                {
                }
                else
                { 
                    renderers[i].renderer.shadowCastingMode = renderers[i].startingCastingMode;
                }
            }
        }
        else
        {
            var numRenderers = renderers.Length;
            for (var i = 0; i < numRenderers; i++)
            {
                if (renderers[i].renderer == null)
                {
                }
                else
                {
                    renderers[i].renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
                }
            }
        }
    }
}
