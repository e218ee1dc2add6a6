/*
 * Extends renderer hiding to buildings registered at runtime for this controller's floor. Building
 * register and unregister callbacks are received only while the component is enabled. Each
 * building renderer is stored with its mode at registration, and the base hide and restore logic
 * is then applied to those renderers as well.
 */
using System.Collections.Generic;
using UnityEngine;
using ZS;

public class ZS_HideRenderersControllerBuildings : ZS_HideRenderersController 
    , ZS_IOnBuildingRegistered, ZS_IOnBuildingUnregistered
{
    protected struct BuildingStruct
    {
        public ZS_BuildingBase building;
        public Renderer renderer;
        public UnityEngine.Rendering.ShadowCastingMode startingCastingMode;

        public BuildingStruct(ZS_BuildingBase b, Renderer r)
        {
            building = b;
            renderer = r;
            startingCastingMode = r.shadowCastingMode;
        }
    }

    [SerializeField]
    int floorIndex;

    List<BuildingStruct> dynamicBuildings
        = new List<BuildingStruct>();

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildingRegistered>(this);
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildingUnregistered>(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildingRegistered>(this);
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildingUnregistered>(this);
    }

    void ZS_IOnBuildingRegistered.OnBuildingRegistered(ZS_BuildingBase building, int floor)
    {
        if (floor != floorIndex)
            return;

        var renderers = building.Renderers;

        var shouldEnable = ShouldEnable;
        foreach (var r in renderers)
        {
            // The starting mode is captured here, before the renderer is changed below.
            var Struct = new BuildingStruct(building, r);

            // A building added while this controller is hidden is hidden at once, so it matches
            // the static renderers.
            if (shouldEnable)
            { 
                if (Struct.renderer == null)
                    continue;

                Struct.renderer.shadowCastingMode = Struct.startingCastingMode;
            }
            else
            { 
                if (Struct.renderer == null)
                    continue;

                Struct.renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
            }

            dynamicBuildings.Add(Struct);
        }
    }

    void ZS_IOnBuildingUnregistered.OnBuildingUnregistered(ZS_BuildingBase building, int floor)
    {
        if (floor != floorIndex)
            return;

        var count = dynamicBuildings.Count;
        for (var i = 0; i < count; i++)
        {
            var b = dynamicBuildings[i];
            if (b.building == building)
            {
                // Stepping i and count back re-checks the slot the next entry moved into. For
                // example, removing B from [A, B, B, C] at index 1 checks index 1 again and finds
                // the second B.
                dynamicBuildings.RemoveAt(i);
                i--; 
                count--;
            }
        }
    }

    protected override void EnableRenderersInternal(bool shouldEnable)
    {
        // Static child renderers are handled first, then runtime building renderers in the same
        // way.
        base.EnableRenderersInternal(shouldEnable);

        if (shouldEnable)
        {
            var count = dynamicBuildings.Count;
            for (var i = 0; i < count; i++)
            {
                var b = dynamicBuildings[i];
                if (b.renderer == null)
                    continue;

                b.renderer.shadowCastingMode = b.startingCastingMode;
            }
        }
        else
        {
            var count = dynamicBuildings.Count;
            for (var i = 0; i < count; i++)
            {
                var b = dynamicBuildings[i];
                if (b.renderer == null)
                    continue;

                b.renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
            }
        }
    }
}
