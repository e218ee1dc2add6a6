/*
 * Stores one height grid per level floor and answers terrain height queries at world x/z
 * positions. In the editor, UpdateHeightData sizes each grid from two corner transforms, casts a
 * ray down through every cell to find the highest collider with the test tag, and writes that
 * height into the grid. Load fills a grid from a JSON text asset instead. At run time Initialise
 * loads every grid once. Each query picks the grid for the game manager's current floor index, or
 * returns a fixed height when constant mode is on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_HeightInformation : Singleton<ZS_HeightInformation>
{
    /// <summary>
    /// One floor's grid, held as a 2D array indexed by x cell and z cell. Every world-to-cell
    /// conversion floors the offset from cornerMinPosition divided by precision. Load does not
    /// compute delta or cornerMinPosition, so it relies on both being serialized from an earlier
    /// SetSize.
    /// </summary>
    [Serializable]
    private class HeightData
    {
        /// <summary>
        /// Static, so all grids share one list. GetCollection clears and returns it on each call,
        /// so a caller must finish reading it before the next call.
        /// </summary>
        private static List<float> sHeightBuffer = new List<float>();

        #region Vaiables
        [SerializeField] private TextAsset heightData = null;
        [NonSerialized] private float[,] data = null;

        [SerializeField] private float precision = 0;
        [SerializeField, ReadOnly] private Vector3 centre = new Vector3();
        /// <summary>
        /// Number of whole cells along x and z, set by SetSize; every index clamp uses delta minus
        /// one as its upper bound.
        /// </summary>
        [SerializeField, ReadOnly] private Vector2Int delta = new Vector2Int();

        [SerializeField] private Transform cornerMin = null;
        [SerializeField] private Transform cornerMax = null;
        /// <summary>
        /// Corners of a box centred on the raw corners but shrunk to whole cells. All cell math
        /// uses cornerMinPosition, not the raw transform position.
        /// </summary>
        [SerializeField, ReadOnly] private Vector3 cornerMinPosition = Vector3.zero;
        [SerializeField, ReadOnly] private Vector3 cornerMaxPosition = Vector3.zero;

        [SerializeField] private bool renderGizmos = false;

        private float _precisionLength;
        #endregion

        #region Properties
        public float Precision => precision;
        public Transform CornerMin => cornerMin;
        public Transform CornerMax => cornerMax;
        public Vector3 CornerMinPosition => cornerMinPosition;
        public Vector3 CornerMaxPosition => cornerMaxPosition;
        /// <summary>
        /// Diagonal length of one cell, cached on the first read while positive; for precision 2 it
        /// is sqrt(8), about 2.83. With precision 0 it stays 0 and is recomputed on each read.
        /// </summary>
        private float PrecisionLength
        {
            get
            {
                if (_precisionLength <= 0)
                {
                    _precisionLength = Mathf.Sqrt(Mathf.Pow(Precision, 2) + Mathf.Pow(Precision, 2));
                }

                return _precisionLength;
            }
        }
        #endregion

        public bool IsSet => data != null && data.Length > 0;

        #region OnValidate
        public void OnValidate(SharedMonoBehaviour.OnValidateStruct validationStruct)
        {
        }
        #endregion

        #region Gizmos
        /// <summary>
        /// Loads the grid on demand so heights can be shown without entering play mode.
        /// </summary>
        public void OnDrawGizmos()
        {
            if (!renderGizmos) return;
            if (!IsSet) Load();

            // At least 0.1, so the sampling loops below always advance even when precision is 0.
            float precIter = Mathf.Max(precision, .1f);

            if (cornerMin != null && cornerMax != null)
            {
                Vector3 rawMinPos = cornerMin.position;
                Vector3 rawMaxPos = cornerMax.position;

                Vector3 boxCentre = (rawMinPos + rawMaxPos) * .5f;
                Vector3 boxSize = rawMaxPos - rawMinPos;

                // Red box has the snapped width and depth, blue box the raw size; e.g. a raw width
                // of 10.7 with step 2 gives a red width of 10.
                Vector3 precBoxSize = new Vector3(Mathf.Floor(boxSize.x / precIter) * precIter, boxSize.y, Mathf.Floor(boxSize.z / precIter) * precIter);

                Gizmos.color = Color.red;
                Gizmos.DrawWireCube(boxCentre, precBoxSize);
                Gizmos.color = Color.blue;
                Gizmos.DrawWireCube(boxCentre, boxSize);
            }

            if (IsSet)
            {
                Gizmos.color = Color.white;

                Vector3 min = CornerMinPosition;
                Vector3 max = CornerMaxPosition;
                // Draws a one-unit vertical line at the stored height of each step point, skipping
                // failed lookups and NaN heights.
                for (float x = min.x; x < max.x; x += precIter)
                {
                    for (float z = min.z; z < max.z; z += precIter)
                    {
                        if (GetData(x, z, out float height) && !float.IsNaN(height))
                        {
                            Vector3 base1 = new Vector3(x, height, z);
                            Vector3 base2 = new Vector3(x, height + 1, z);

                            Gizmos.DrawLine(base1, base2);
                        }
                    }
                }
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// y is the world z coordinate. The cell index floors the offset from the snapped minimum
        /// corner and is then clamped, so points outside the grid read the nearest edge cell: with
        /// min x 0 and precision 2, x 5.3 gives cell 2 and x -4 gives cell 0. If the array access
        /// still throws, the indices and array sizes are logged, the output is 0 and false is
        /// returned.
        /// </summary>
        public bool GetData(float x, float y, out float outHeight)
        {
            Vector3 minPos = cornerMinPosition;

            int preX = Mathf.FloorToInt((x - minPos.x) / precision);
            int preY = Mathf.FloorToInt((y - minPos.z) / precision);
            preX = Mathf.Clamp(preX, 0, delta.x - 1);
            preY = Mathf.Clamp(preY, 0, delta.y - 1);

            try
            {
                outHeight = data[preX, preY];
                return true;
            }
            catch (Exception)
            {
                DebugWrapper.LogException($"GetData exception x={preX} y={preY} - 0-{data.GetLength(0)} 1-{data.GetLength(1)}");
                outHeight = 0;
                return false;
            }
        }

        /// <summary>
        /// One grid point's sample for weighting: its height, position and a closeness value.
        /// Height scales the stored height by closeness divided by the given adjustment.
        /// </summary>
        private struct HeightCalculation
        {
            public Vector2 position;
            public float height;
            public float distance;

            public float Height(float adjustment)
            {
                return height * (distance / (adjustment));
            }
        }

        /// <summary>
        /// Indices are clamped into the grid, as in GetData. The distance field is the cell
        /// diagonal minus the distance from the query position to the grid point. It is largest
        /// when the two coincide and drops below zero beyond one diagonal.
        /// </summary>
        private HeightCalculation CalcHeight(Vector2 position, int x, int y)
        {
            Vector2 pos = (Vector2)cornerMinPosition + new Vector2(x * precision, y * precision);

            float height = data[Mathf.Clamp(x, 0, delta.x - 1), Mathf.Clamp(y, 0, delta.y - 1)];

            return new HeightCalculation()
            {
                position = pos,
                height = height,
                distance = PrecisionLength - (position - pos).magnitude
            };
        }

        /// <summary>
        /// Reads the four grid points around (x, z), where y is the world z coordinate. Their
        /// heights are combined with UnityUtilities, first along x on the lower and upper z rows
        /// using xPerc, then between the two rows using yPerc.
        /// </summary>
        public float GetDataSmooth(float x, float y)
        {
            Vector3 minPos = cornerMinPosition;

            int preX = Mathf.FloorToInt((x - minPos.x) / precision);
            int preY = Mathf.FloorToInt((y - minPos.z) / precision);

            int preX0, preX1, preY0, preY1, deltaMax;
            // Below the grid both indices are 0; inside it they are the cell and its next
            // neighbour. At or past the last index both become that index, so edges and outside
            // points use edge heights only. Example: min x 0, precision 2 and x 5 give preX 2, so
            // x0 is 4 and x1 is 6.
            if (preX < 0)
            {
                preX0 = preX1 = 0;
            }
            else if (preX < (deltaMax = delta.x - 1))
            {
                preX0 = preX;
                preX1 = preX + 1;
            }
            else
            {
                preX0 = preX1 = deltaMax;
            }

            if (preY < 0)
            {
                preY0 = preY1 = 0;
            }
            else if (preY < (deltaMax = delta.y - 1))
            {
                preY0 = preY;
                preY1 = preY + 1;
            }
            else
            {
                preY0 = preY1 = deltaMax;
            }

            float x0 = minPos.x + (preX0 * precision), x1 = minPos.x + (preX1 * precision);
            float y0 = minPos.z + (preY0 * precision), y1 = minPos.z + (preY1 * precision);

            float xPerc = UnityUtilities.CalculatePercentage(x, x0, x1, false);
            float yPerc = UnityUtilities.CalculatePercentage(y, y0, y1, false);

            float top = UnityUtilities.ApplyPercentage(xPerc, data[preX0, preY0], data[preX1, preY0]);
            float bottom = UnityUtilities.ApplyPercentage(xPerc, data[preX0, preY1], data[preX1, preY1]);

            return UnityUtilities.ApplyPercentage(yPerc, top, bottom);
        }

        /// <summary>
        /// Unlike GetData there is no clamping, so x and z must fall inside the grid and SetSize
        /// must already have allocated data.
        /// </summary>
        public void SetData(float x, float z, float height)
        {
            Vector3 minPos = cornerMinPosition;

            int preX = Mathf.FloorToInt((x - minPos.x) / precision);
            int preZ = Mathf.FloorToInt((z - minPos.z) / precision);

            data[preX, preZ] = height;
        }
        #endregion

        #region Load and Save
        /// <summary>
        /// Reads the raw corner transforms, so both must be assigned and precision must be
        /// positive. The snapped box stays centred on the raw box, trimming the leftover equally
        /// from both sides.
        /// </summary>
        public void SetSize()
        {
            Vector3 minPos = cornerMin.position;
            Vector3 maxPos = cornerMax.position;

            centre = (minPos + maxPos) * .5f;
            Vector3 size = maxPos - minPos;
            // delta is the number of whole cells of precision that fit in the world size. E.g.
            // size 10.7 with precision 2 gives 5.
            delta = new Vector2Int(Mathf.FloorToInt(size.x / precision), Mathf.FloorToInt(size.z / precision));

            // Only x and z are snapped; y keeps the raw height. Example: raw x from 0 to 10.7 at
            // precision 2 gives centre 5.35, delta 5 and half-width 5, so the snapped x runs from
            // 0.35 to 10.35.
            Vector3 halfSize = new Vector3(delta.x * precision * .5f, size.y * .5f, delta.y * precision * .5f);

            cornerMinPosition = centre - halfSize;
            cornerMaxPosition = centre + halfSize;

            // A fresh array replaces any loaded heights, with every cell starting at 0.
            data = new float[delta.x, delta.y];
        }

        /// <summary>
        /// Shape read by JsonUtility: one flat array holding the grid row by row along x.
        /// </summary>
        [Serializable]
        private struct SaveStructure
        {
            public float[] data;
        }

        #region Save
        /// <summary>
        /// Only logs an error here, so heights rebuilt by UpdateHeightData stay in memory.
        /// </summary>
        public void Save()
        {
            Debug.LogError($"Can't save height information outside the editor");
        }
        #endregion

        #region Load
        public void Load()
        {
            if (heightData == null)
            {
                return;
            }

            SaveStructure jsonData = JsonUtility.FromJson<SaveStructure>(heightData.text);

            // The grid size comes from the serialized delta, not from the JSON, so the JSON array
            // must hold at least delta.x times delta.y values.
            data = new float[delta.x, delta.y];

            for (int x = 0; x < delta.x; x++)
            {
                for (int y = 0; y < delta.y; y++)
                {
                    // Row-major by z: with delta.x 5, cell (2, 3) is element 3 * 5 + 2 = 17.
                    float val = jsonData.data[(y * delta.x) + x];

                    // The raycast gives NaN for cells where no tagged collider was found; such
                    // cells take the floor height of the snapped box.
                    if (float.IsNaN(val))
                    {
                        val = cornerMinPosition.y;
                    }

                    data[x, y] = val;
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Snaps to a multiple of precision in world coordinates, not relative to the grid corner.
        /// At precision 2, 3.1 floors to 2 and rounds or ceils to 4. Any other enum value throws.
        /// </summary>
        private float RoundToPrecision(float val, ERoundFunction round)
        {
            switch (round)
            {
                case ERoundFunction.Floor:
                    return Mathf.Floor(val / precision) * precision;
                case ERoundFunction.Round:
                    return Mathf.Round(val / precision) * precision;
                case ERoundFunction.Ceil:
                    return Mathf.Ceil(val / precision) * precision;
            }
            throw new NotImplementedException(round.ToString());
        }

        private enum ERoundFunction
        {
            Floor,
            Round,
            Ceil
        }

        /// <summary>
        /// Gathers the heights at every multiple of precision inside the rectangle centred on (x,
        /// y), with y being world z, and returns the shared static buffer.
        /// </summary>
        public List<float> GetCollection(float x, float y, float width, float height)
        {
            Vector3 minPos = cornerMinPosition;
            Vector3 maxPos = cornerMaxPosition;
            sHeightBuffer.Clear();

            float halfWidth = width * .5f, halfHeight = height * .5f;

            // Near edges round up and far edges round down, so only points inside the rectangle
            // are sampled. For x 5, width 3 and precision 2, 3.5 becomes 4 and 6.5 becomes 6, so x
            // samples 4 and 6. Both bounds are then clipped to the snapped grid.
            Vector2 min = new Vector2(RoundToPrecision(x - halfWidth, ERoundFunction.Ceil), RoundToPrecision(y - halfHeight, ERoundFunction.Ceil));
            Vector2 max = new Vector2(RoundToPrecision(x + halfWidth, ERoundFunction.Floor), RoundToPrecision(y + halfHeight, ERoundFunction.Floor));
            min.x = Mathf.Max(min.x, minPos.x);
            min.y = Mathf.Max(min.y, minPos.z);
            max.x = Mathf.Min(max.x, maxPos.x);
            max.y = Mathf.Min(max.y, maxPos.z);

            for (float xIter = min.x; xIter <= max.x; xIter += precision)
                for (float yIter = min.y; yIter <= max.y; yIter += precision)
                    if (GetData(xIter, yIter, out float baseHeight))
                    {
                        sHeightBuffer.Add(baseHeight);
                    }

            // A rectangle narrower than a cell may hold no sample point, so the height under the
            // centre is used instead.
            if (sHeightBuffer.Count == 0 && GetData(x, y, out float centerHeight))
            {
                sHeightBuffer.Add(centerHeight);
            }

            return sHeightBuffer;
        }
    }

    /// <summary>
    /// When set, every height query returns constantHeight and UpdateHeightData refuses to run.
    /// </summary>
    [SerializeField] private bool sendConstant = false;
    [SerializeField, ConditionalEnable(nameof(sendConstant), true)] private float constantHeight;

    [SerializeField, ConditionalEnable(nameof(sendConstant), false)] private string heightTestTag;
    [SerializeField, ConditionalEnable(nameof(sendConstant), false)] private LayerMask heightTestLayer = new LayerMask();
    [SerializeField, ConditionalEnable(nameof(sendConstant), false)] private bool renderGizmos = false;
    [SerializeField, ConditionalEnable(nameof(sendConstant), false)] private bool renderGizmosZeros = false;

    [SerializeField] private HeightData[] heightsData = null;
    /// <summary>
    /// One level when constant mode has no grids, otherwise the number of grids.
    /// </summary>
    public int HeightLevels => sendConstant && heightsData.Length == 0 ? 1 : heightsData.Length;
    /// <summary>
    /// Makes sure the grids load only once, whether Initialise first runs from OnAwake or from
    /// another caller.
    /// </summary>
    bool isInitialised = false;

    protected override void OnAwake()
    {
        base.OnAwake();
        Initialise();
    }

    public void Initialise()
    {
        if (isInitialised) return;
        isInitialised = true;

        foreach (HeightData hd in heightsData)
        {
            hd.Load();
        }
    }

    /// <summary>
    /// Editor rebuild of every grid from physics. Each grid is resized and its array replaced
    /// before sampling.
    /// </summary>
    [ContextMenu("UpdateHeightData")]
    public void UpdateHeightData()
    {
        if (sendConstant)
        {
            DebugWrapper.LogException("The return has been set to contant value");
            return;
        }

        // Pushes pending transform changes into physics so the rays hit colliders at their current
        // positions.
        Physics.SyncTransforms();

        foreach (HeightData hd in heightsData)
        {
            hd.SetSize();

            Vector3 minPos = hd.CornerMinPosition;
            Vector3 maxPos = hd.CornerMaxPosition;
            // Rays start at the top of the snapped box and reach its bottom, covering its full
            // height.
            float maxDistance = maxPos.y - minPos.y;

            for (float x = minPos.x; x < maxPos.x; x += hd.Precision)
            {
                for (float z = minPos.z; z < maxPos.z; z += hd.Precision)
                {
                    Vector3 hitPos = UpdateHeightData_Raycast(x, maxPos.y, z, maxDistance);

                    // hitPos keeps the loop's x and z, so each height lands in the cell being
                    // visited. Its y is NaN when no tagged collider was hit.
                    hd.SetData(hitPos.x, hitPos.z, hitPos.y);
                }
            }

            hd.Save();
        }
    }

    /// <summary>
    /// Casts down through every collider on the test layer, triggers included, and keeps the
    /// highest hit whose tag matches. If none match, the returned y is NaN.
    /// </summary>
    private Vector3 UpdateHeightData_Raycast(float x, float y, float z, float maxDistance)
    {
        float outHeight = float.NaN;

        RaycastHit[] hits = Physics.RaycastAll(new Vector3(x, y, z), Vector3.down, maxDistance, heightTestLayer, QueryTriggerInteraction.Collide);
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.tag == heightTestTag)
            {
                if (float.IsNaN(outHeight) || outHeight < hit.point.y)
                {
                    outHeight = hit.point.y;
                }
            }
        }

        return new Vector3(x, outHeight, z);
    }

    /// <summary>
    /// With a test transform assigned, draws a red one-unit cross where its downward ray lands;
    /// that ray has no length limit.
    /// </summary>
    protected void OnDrawGizmos()
    {
        if (testRayCast == null)
        {
            return;
        }

        Vector3 pos = testRayCast.transform.position;
        Vector3 hit = UpdateHeightData_Raycast(pos.x, pos.y, pos.z, float.PositiveInfinity);

        Gizmos.color = Color.red;
        Gizmos.DrawRay(hit, Vector3.forward);
        Gizmos.DrawRay(hit, Vector3.right);
        Gizmos.DrawRay(hit, Vector3.left);
        Gizmos.DrawRay(hit, Vector3.back);
        Gizmos.DrawRay(hit, Vector3.up);
        Gizmos.DrawRay(hit, Vector3.down);
    }

    /// <summary>
    /// Grid gizmos draw only while this object is selected, and each grid also needs its own
    /// renderGizmos flag.
    /// </summary>
    protected void OnDrawGizmosSelected()
    {
        if (!renderGizmos)
        {
            return;
        }

        foreach (HeightData hd in heightsData)
        {
            hd.OnDrawGizmos();
        }
    }

    #region Reference functions
    /// <summary>
    /// Height of the cell under (x, y), with y being world z, on the current floor's grid. The
    /// floor index is clamped to the grids present, and an unloaded grid or a failed lookup gives
    /// 0.
    /// </summary>
    public float GetTerrainHeight(float x, float y)
    {
        if (sendConstant)
        {
            return constantHeight;
        }

        int floorIndex = SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex;
        floorIndex = Mathf.Clamp(floorIndex, 0, heightsData.Length - 1);

        HeightData hd = heightsData[floorIndex];
        if (!hd.IsSet)
        {
            return 0;
        }

        return hd.GetData(x, y, out float height) ? height : 0;
    }

    /// <summary>
    /// Lowest height among the samples in the rectangle, or 0 when the grid is not loaded. set
    /// makes the first sample always count, so samples 3, 1.5 and 2 give 1.5 rather than the
    /// initial 0.
    /// </summary>
    public float GetTerrainHeightLowest(float x, float y, float width, float height)
    {
        if (sendConstant)
        {
            return constantHeight;
        }

        int floorIndex = SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex;
        floorIndex = Mathf.Clamp(floorIndex, 0, heightsData.Length - 1);

        HeightData hd = heightsData[floorIndex];

        bool set = false;
        float outHeight = 0;

        if (hd.IsSet)
        {
            List<float> heightBuffer = hd.GetCollection(x, y, width, height);
            for (int i = 0; i < heightBuffer.Count; i++)
            {
                float height_buf = heightBuffer[i];
                if (!set || outHeight > height_buf)
                {
                    set = true;
                    outHeight = height_buf;
                }
            }
        }

        return outHeight;
    }

    /// <summary>
    /// Works like the lowest search but keeps the maximum, so samples -2 and -5 give -2 rather than
    /// 0.
    /// </summary>
    public float GetTerrainHeightHeighest(float x, float y, float width, float height)
    {
        if (sendConstant)
        {
            return constantHeight;
        }

        int floorIndex = SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex;
        floorIndex = Mathf.Clamp(floorIndex, 0, heightsData.Length - 1);

        HeightData hd = heightsData[floorIndex];

        bool set = false;
        float outHeight = 0;

        if (hd.IsSet)
        {
            List<float> heightBuffer = hd.GetCollection(x, y, width, height);
            for (int i = 0; i < heightBuffer.Count; i++)
            {
                float height_buf = heightBuffer[i];
                if (!set || outHeight < height_buf)
                {
                    set = true;
                    outHeight = height_buf;
                }
            }
        }

        return outHeight;
    }

    /// <summary>
    /// Clamps the current floor index, then uses the overload below.
    /// </summary>
    public float GetTerrainHeightSmooth(float x, float y)
    {
        if (sendConstant)
        {
            return constantHeight;
        }

        int floorIndex = SingletonBase<ZS_GameManagerClient>.Instance.LevelFloorIndex;
        floorIndex = Mathf.Clamp(floorIndex, 0, heightsData.Length - 1);

        return GetTerrainHeightSmooth(floorIndex, x, y);
    }

    /// <summary>
    /// This overload does not clamp, so levelFloorIndex must be a valid grid index. An unloaded
    /// grid gives 0.
    /// </summary>
    public float GetTerrainHeightSmooth(int levelFloorIndex, float x, float y)
    {
        if (sendConstant)
        {
            return constantHeight;
        }

        HeightData hd = heightsData[levelFloorIndex];
        if (!hd.IsSet)
        {
            return 0;
        }

        return hd.GetDataSmooth(x, y);
    }
    #endregion

    [SerializeField] private Transform[] testTargets;
    [SerializeField] private Transform testRayCast;
}
