/*
 * Builds a translucent overlay of buildable cells for each floor and fades the current floor's
 * overlay in or out as build mode is entered or left. On first use it copies the grid material and
 * builds every floor's meshes once, splitting each floor into chunks that step 64 units and
 * placing one quad per unblocked cell over smoothed terrain height. Enable puts the current
 * floor's chunks on a reusable pool of MeshFilter objects and sets a fade target. LateUpdate then
 * moves the shared material's alpha toward that target each frame and deactivates the pool once
 * the alpha reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_BuildingManagerGrid : ZS_MonoBehaviour,
    ZS_IOnBuildModeEntered
{
    /// <summary>
    /// Cached once so the per-frame SetColor calls use an int ID instead of the property name.
    /// </summary>
    readonly static int kMaterialColourName = Shader.PropertyToID("_Colour");

    [SerializeField] ZS_BuildingManager buildingManager;
    [SerializeField] ZS_HeightInformation heightInformation;


    /// <summary>
    /// Seconds for a full fade from 0 to 1; at 1.0 and 60 frames per second, each frame moves alpha
    /// by about 0.0167.
    /// </summary>
    [SerializeField]            float transitionTime = 1.0f;
    [SerializeField] private    Material orignalGridMeshMaterial;
    [SerializeField] private    GameObject gridObjectPrefab;

    /// <summary>
    /// The material's own colour; SetAlpha changes only its alpha channel.
    /// </summary>
    private Color renderColour;
    /// <summary>
    /// A per-instance copy shared by every chunk renderer, so a single SetColor fades all chunks at
    /// once.
    /// </summary>
    private Material gridMaterial;

    private float transitionProgress = 0;
    private float transitionTarget = 0;
    /// <summary>
    /// Indexed by floor and then by chunk; it stays null until EnsureGridBuilt runs, and that null
    /// check stops a second build.
    /// </summary>
    private List<List<Mesh>> meshes = null;
    /// <summary>
    /// A pool that only grows; entries beyond the current floor's chunk count stay inactive with no
    /// mesh.
    /// </summary>
    List<MeshFilter> currentMesheFilters = new List<MeshFilter>();

    protected void Start()
    {
        EnsureGridBuilt();
        // The instant path only toggles pooled objects and leaves the fade target and alpha alone;
        // the pool is still empty here.
        Enable(false, true);
    }

    private void EnsureGridBuilt()
    {
        if (meshes != null)
            return;

        // Clones copy the active state, so grid objects start inactive until Enable turns them on.
        gridObjectPrefab.SetActive(false);
        gridMaterial = Instantiate(orignalGridMeshMaterial);
        renderColour = gridMaterial.GetColor(kMaterialColourName);

        BuildGrid();
    }

    [ContextMenu("BuildGrid")]
    public void BuildGrid()
    {
        // Must run before the limit and height queries below.
        heightInformation.Initialise();

        // Determine the buildable limites
        int floors = heightInformation.HeightLevels;
        meshes = new List<List<Mesh>>(floors);
        for (int floorIndex = 0; floorIndex < floors; ++floorIndex)
        {
            Rect levelLimits = buildingManager.BuildableLimits(floorIndex);
            meshes.Add(GenerateMesh(levelLimits, floorIndex));
        }
    }

    MeshFilter CreateEmptyGridObject()
    {
        GameObject newGameObject = Instantiate(gridObjectPrefab, transform);

        MeshFilter meshFilter = newGameObject.GetComponent<MeshFilter>();
        MeshRenderer meshRenderer = newGameObject.GetComponent<MeshRenderer>();
        meshRenderer.material = gridMaterial;

        return meshFilter;
    }

    List<Mesh> GenerateMesh(Rect limits, int floorIndex)
    {
        // The rect is inset by half a snap so that cell centres sit inside its edges; if SnapTo
        // were 1 and xMin were 0, the first centre would be at 0.5. The rect's y axis maps to
        // world Z.
        float halfSnap = ZS_BuildingManager.SnapTo * 0.5f;

        float minX = limits.xMin + halfSnap;
        float minZ = limits.yMin + halfSnap;            // Technically a y rect value
        float maxX = limits.xMax - halfSnap;
        float maxZ = limits.yMax - halfSnap;            // Technically a y rect value

        List<Vector3> vertices = new List<Vector3>(64 * 64 * 4);
        List<Vector2> uvs = new List<Vector2>(64 * 64 * 4);
        List<int> indicies = new List<int>(64 * 64 * 6);
        List<Mesh> newMeshes = new List<Mesh>();

        const int kStep = 64;

        // This loop will step in 64's through the starting extremities.
        // Each iteration through this will generate a new mesh
        for (float xOff = minX; xOff <= maxX; xOff += kStep)
        {
            // Each (xOff, zOff) pair yields one Mesh, even when every cell in it is blocked and
            // the mesh is empty.
            for (float zOff = minZ; zOff <= maxZ; zOff += kStep)
            {
                vertices.Clear();
                uvs.Clear();
                indicies.Clear();

                // Min mesh range
                float localMinX = xOff;
                float localMinZ = zOff;

                // Max mesh range - clamp this inside the limits
                float localMaxX = Mathf.Min(maxX, localMinX + kStep);
                float localMaxZ = Mathf.Min(maxZ, localMinZ + kStep);

                // Cell centres step one unit at a time, and each quad spans halfSnap on either
                // side of its centre.
                for (float x = localMinX; x <= localMaxX; ++x)
                {
                    for (float z = localMinZ; z <= localMaxZ; ++z)
                    {
                        // The two remaining corners are sampled again at mixed coordinates, so
                        // each quad follows the slope of the terrain.
                        Vector3 posBL = GetHeight(x - halfSnap, z - halfSnap, floorIndex);
                        Vector3 posUR = GetHeight(x + halfSnap, z + halfSnap, floorIndex);

                        if (ZS_BuildingManager.IsBlockedWorldPosition(x, z, floorIndex) == false)
                        {
                            // The offset makes the indices point at the four vertices this quad is
                            // about to add.
                            int indexStart = vertices.Count;

                            // BOTTOM LEFT
                            vertices.Add(posBL);

                            // BOTTOM RIGHT
                            vertices.Add(GetHeight(posBL.x, posUR.z, floorIndex));

                            // TOP RIGHT
                            vertices.Add(posUR);

                            // TOP LEFT
                            vertices.Add(GetHeight(posUR.x, posBL.z, floorIndex));

                            // uv's (so the shader can build a tiled texture
                            uvs.Add(new Vector2(0, 0));
                            uvs.Add(new Vector2(0, 1));
                            uvs.Add(new Vector2(1, 1));
                            uvs.Add(new Vector2(1, 0));

                            // Triangle 1
                            indicies.Add(indexStart + 0);
                            indicies.Add(indexStart + 1);
                            indicies.Add(indexStart + 2);

                            // Triangle 2
                            indicies.Add(indexStart + 2);
                            indicies.Add(indexStart + 3);
                            indicies.Add(indexStart + 0);
                        }
                    }
                }

                // Generate a new mesh and store it
                Mesh mesh = new Mesh();
                // A chunk holds at most 65 by 65 cells, or 16,900 vertices, which fits the default
                // 16-bit index format.
                mesh.SetVertices(vertices.ToArray());
                mesh.SetUVs(0, uvs.ToArray());
                mesh.SetIndices(indicies.ToArray(), MeshTopology.Triangles, 0);
                newMeshes.Add(mesh);
            }
        }

        return newMeshes;
    }

    Vector3 GetHeight(float x, float z, int floor)
    {
        float height = heightInformation.GetTerrainHeightSmooth(floor, x, z);
        // Lifts each vertex half a unit above the sampled height so the grid draws above the
        // ground.
        return new Vector3(x, height + 0.5f, z);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnBuildModeEntered>(this);
    }
    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnBuildModeEntered>(this);
    }

    protected void LateUpdate()
    {
        // The sign of this value gives the direction of the fade, and its size gives the distance
        // still left.
        float offset = (transitionTarget - transitionProgress);
        float absOffset = Mathf.Abs(offset);

        // If the transition doesnt need to happen
        if (absOffset <= 0)
            return;

        float progressThisFrame = Time.deltaTime / transitionTime;

        // When less than one frame's step is left, alpha snaps to the target; for example, 0.99
        // with a step of 0.0167 becomes 1, so the fade ends without overshooting.
        if(absOffset < progressThisFrame)
        {
            transitionProgress = transitionTarget;
            SetAlpha(transitionTarget);

            // Turn off the grid
            if(transitionTarget == 0)
            {
                // Objects are turned off only at the end of a fade-out; a fade-in relies on Enable
                // having already activated them.
                foreach(MeshFilter meshFilter in currentMesheFilters)
                {
                    meshFilter.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            transitionProgress += progressThisFrame * Mathf.Sign(offset);
            SetAlpha(transitionProgress);
        }
    }

    private void SetAlpha(float alpha)
    {
        var colour = renderColour;
        colour.a = alpha;
        gridMaterial.SetColor(kMaterialColourName, colour);
    }

    private void Enable(bool enable, bool instantanious = false)
    {
        // Hide the grid instantly
        if(instantanious)
        {
            foreach (MeshFilter meshFilter in currentMesheFilters)
            {
                meshFilter.gameObject.SetActive(enable);
            }
            return;
        }

        // Lets Enable work even when it runs before Start.
        EnsureGridBuilt();

        // Disable the previous mesh
        foreach(MeshFilter mesheFilter in currentMesheFilters)
        {
            mesheFilter.mesh = null;
            mesheFilter.gameObject.SetActive(false);
        }

        // If the floor index has no meshes, nothing is shown, but the fade target is still set
        // below.
        int floor = ZS_GameManagerClient.Instance.LevelFloorIndex;
        if (meshes.Count > floor)
        {
            List<Mesh> newMeshes = meshes[floor];

            // Ensure we have enough 'new' objects
            while(currentMesheFilters.Count < newMeshes.Count)
            {
                currentMesheFilters.Add(CreateEmptyGridObject());
            }

            for(int i = 0; i < newMeshes.Count; ++i)
            {
                // Get details for this block
                MeshFilter meshFilter = currentMesheFilters[i];

                // Set the correct mesh
                meshFilter.mesh = newMeshes[i];
                meshFilter.gameObject.SetActive(true);
            }
        }

        // Only the target changes here; LateUpdate carries out the fade over transitionTime.
        transitionTarget = enable ? 1 : 0;
    }

    #region Callbacks
    void ZS_IOnBuildModeEntered.OnBuildModeEntered(ZS_PlayerControl player, bool entered)
    {
        // Both entering and leaving go through the fading path, which also reloads the meshes for
        // the current floor.
        Enable(entered, false);
    }
    #endregion
}
