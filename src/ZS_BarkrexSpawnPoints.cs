/*
 * Samples a grid of candidate spawn positions around this object for one floor and keeps the ones
 * the building manager allows. GeneratePoints is run by hand from the context menu and stores its
 * result in the serialized spawnPoints list. Each enabled instance registers itself in the static
 * sSpawns map under its floor index. The gizmo draws the sampled region and every stored point.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_BarkrexSpawnPoints : ZS_MonoBehaviour
{
    /// <summary>
    /// Keyed by floorIndex, so a second enabled instance on the same floor replaces the first.
    /// </summary>
    public static Dictionary<int, ZS_BarkrexSpawnPoints> sSpawns = new Dictionary<int, ZS_BarkrexSpawnPoints>();

    public int VortexCount { get { return vortexCount; } }
    [SerializeField]
    private int vortexCount = 5;

    #region Private Variables

    [SerializeField]
    private int floorIndex;
    [SerializeField]
    private float width;
    [SerializeField]
    private float height;
    [SerializeField]
    private int widthAmount;
    [SerializeField]
    private int heightAmount;
    [SerializeField]
    private float turbulence;
    [SerializeField]
    private ZS_BuildingManager buildingManager;

    [SerializeField]
    [ReadOnly]
    private List<Vector3> spawnPoints = new List<Vector3>();
    
    #endregion

    protected void OnEnable()
    {
        sSpawns[floorIndex] = this;
    }

    protected void OnDisable()
    {
        // The key is kept with a null value rather than removed, so anything reading sSpawns must
        // check for null.
        sSpawns[floorIndex] = null;
    }

    public List<Vector3> SpawnPoints { get { return spawnPoints; } }

    [ContextMenu("GeneratePoints")]
    void GeneratePoints()
    {
        // Earlier points are always discarded, so each run replaces the whole list.
        spawnPoints.Clear();
        ZS_BuildingManager buildingManager = GameObject.FindObjectOfType<ZS_BuildingManager>();
        // The Rect's x spans world x and its y spans world z, as the checks below compare it.
        Rect limits = buildingManager.BuildableLimits(floorIndex);

        Vector3 bottomLeft = transform.position - new Vector3(width * 0.5f, 0, height * 0.5f);

        // Grid spacing per axis. For example, width 10 with widthAmount 5 gives spacing 2, so
        // columns sit at offsets 0, 2, 4, 6 and 8 from bottomLeft, which is -5 to +3 from the
        // centre; the far edge itself is never sampled.
        float widthMultiplier = width / widthAmount;
        float heightMultiplier = height / heightAmount;

        for (int i = 0; i < widthAmount; i++)
        {
            for (int j = 0; j < heightAmount; j++)
            {
                // Each axis gets its own random jitter in ±turbulence, and y stays at this
                // object's height.
                Vector3 potential = bottomLeft + new Vector3(i * widthMultiplier + RandWrapper.Random(-turbulence, turbulence), 0, j * heightMultiplier + RandWrapper.Random(-turbulence, turbulence));
                if (limits.xMin > potential.x)
                    continue;
                if (limits.xMax < potential.x)
                    continue;
                if (limits.yMin > potential.z)
                    continue;
                if (limits.yMax < potential.z)
                    continue;

                // A point survives only if it is inside the buildable limits and its cell is not
                // blocked on this floor.
                if (buildingManager.IsBlockedWorldPositionInstance(potential.x, potential.z, floorIndex))
                    continue;

                spawnPoints.Add(potential);
            }
        }
    }

    protected void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position, new Vector3(width, 1, height));
        Gizmos.color = Color.green;
        foreach (var spawnPoint in spawnPoints)
        {
            Gizmos.DrawWireSphere(spawnPoint, 1);
            Gizmos.DrawLine(spawnPoint, spawnPoint + Vector3.up * 50);
        }
    }
}
