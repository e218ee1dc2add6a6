/*
 * Base class for spawn regions. Each enabled area lists itself in sSpawnAreas, and subclasses
 * supply fitting, sampling, containment and Area. Area is recomputed in Awake and OnValidate.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ZS_SpawnArea : ZS_MonoBehaviour
{
    public static List<ZS_SpawnArea> sSpawnAreas = new List<ZS_SpawnArea>();

    [SerializeField]
    private float weightMultiplier = 1;
    public int FloorIndex { get { return floorIndex; } }
    public float WeightMultiplier { get { return weightMultiplier; } }
    [SerializeField]
    private int floorIndex;
    [SerializeField]
    private int unblockedFromWave;

    protected void Awake()
    {
        UpdateArea();
    }

    protected void OnEnable()
    {
        sSpawnAreas.Add(this);
    }

    protected void OnDisable()
    {
        // Disabled areas drop out of the shared list, so only enabled ones can be picked.
        sSpawnAreas.Remove(this);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        UpdateArea();
    }

    public float Area { get; protected set; }
    public bool Enabled { get { return gameObject.activeInHierarchy; } }

    public bool CanSpawn(int wave)
    {
        // For example, with unblockedFromWave 3, waves 0 to 2 return false and wave 3 onward
        // returns true.
        return wave >= unblockedFromWave;
    }

    protected abstract void UpdateArea();
    public abstract bool CanFit(float size, float height);
    public abstract ZS_Vector3 GetPosition();
    public abstract bool IsWithin(Vector3 position);
}
