/*
 * Loads every benchmark result file in the benchmark-results folder, records each run's range of
 * frame time and frame delta, and draws one coloured line per run inside a UI rectangle, with
 * evenly spaced labels along the left and bottom edges. CreateGraph, run from the component's
 * "Update" context menu, calls LoadGraph first because UpdateLegends and UpdateGraph both read the
 * overall ranges it sets. Labels and lines are cloned from prefabs by the shared generic
 * CreateLegend, which destroys the previous clones each time it runs. Frame time sets horizontal
 * position and frame delta sets vertical position.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZS_EditorBenchmarkViewer : ZS_MonoBehaviour
{
    [SerializeField] private Text prefabLeftLegend = null;
    [SerializeField] private int numberOfLeftLegends;
    Text[] initialisedLeftLegends = null;

    [SerializeField] private Text prefabBottomLegend = null;
    [SerializeField] private int numberOfBottomLegends;
    Text[] initialisedBottomLegends = null;

    [SerializeField] private LineRenderer prefabLineRenderer = null;
    LineRenderer[] initialisedLineRenderers = null;

    [SerializeField] private RectTransform graphArea = null;
    /// <summary>
    /// These four ranges span all loaded runs and are set by LoadGraph; every line and label uses
    /// them, so all runs are drawn on one scale.
    /// </summary>
    float minTimeDelta = 0.0f;
    float maxTimeDelta = 0.0f;
    float minTime = 0.0f;
    float maxTime = 0.0f;
    
    ProcessedBenchmarkStats[] benchmarks = null;

    [ContextMenu("Update")]
    void CreateGraph()
    {
        LoadGraph();
        UpdateLegends();
        UpdateGraph();
    }

    void UpdateGraph()
    {
        prefabLineRenderer.gameObject.SetActive(false);
        CreateLegend(ref initialisedLineRenderers, prefabLineRenderer, benchmarks.Length, UpdateBenchmarkGraph); 
    }

    /// <summary>
    /// Ramps red over the first third of perc, then green, then blue, so 0 is black and 1 is white.
    /// For example, perc 0.5 gives step 1.5, so r = 1, g = 0.5 and b = 0, an orange.
    /// </summary>
    Color GenerateColour(float perc)
    {
        float step = perc * 3.0f;
        float r = Mathf.Max(0.0f, step - 0.0f);
        float g = Mathf.Max(0.0f, step - 1.0f);
        float b = Mathf.Max(0.0f, step - 2.0f);

        if(r > 1.0f) r = 1.0f;
        if(g > 1.0f) g = 1.0f;
        if(b > 1.0f) b = 1.0f;

        return new Color(r, g, b);
    }

    /// <summary>
    /// Index picks the run to plot and perc, which spreads runs evenly from 0 to 1, picks its
    /// colour.
    /// </summary>
    void UpdateBenchmarkGraph(LineRenderer lineRenderer, int index, float perc)
    {
        // The material is copied, so setting this line's colour leaves the prefab's material and
        // the other lines unchanged.
        lineRenderer.sharedMaterial = Instantiate(prefabLineRenderer.sharedMaterial);
        lineRenderer.sharedMaterial.color = GenerateColour(perc);

        Vector3[] corners = new Vector3[4];
        graphArea.GetWorldCorners(corners);

        ProcessedBenchmarkStats stats = benchmarks[index];

        float minTimeDelta = this.minTimeDelta;
        float maxTimeDelta = this.maxTimeDelta;
        float minTime = this.minTime;
        float maxTime = this.maxTime;

        lineRenderer.positionCount = stats.stats.frames.Length;
        for(int i = 0; i < lineRenderer.positionCount; ++i)
        {
            ZS_GameManagerClient.BenchmarkStats.FrameInfo frame = stats.stats.frames[i];

            // Both results are used below as blend weights between the rectangle's edges.
            float percRight = UnityUtilities.CalculatePercentage(frame.time, minTime, maxTime, false);
            float percUp = UnityUtilities.CalculatePercentage(frame.frameDelta, minTimeDelta, maxTimeDelta, false);

            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so lerping 0→3
            // and 1→2 by percRight moves along the bottom and top edges: time runs left to right.
            Vector3 bottom = corners[0] * (1.0f - percRight) + corners[3] * percRight;
            Vector3 top = corners[1] * (1.0f - percRight) + corners[2] * percRight;
            // percUp then blends from the bottom edge to the top edge, so frameDelta is the
            // vertical axis.
            Vector3 pos = bottom * (1.0f - percUp) + top * percUp;

            lineRenderer.SetPosition(i, pos);
        }
    }

    void UpdateLegends()
    {
        // Left
        CreateLegend(
            ref initialisedLeftLegends, prefabLeftLegend, numberOfLeftLegends, 
            (text, index, perc) => 
            {
                // The 1 - perc reversal gives the first left label the value at the high end of
                // the frame delta range.
                text.text = string.Format("{0}", UnityUtilities.ApplyPercentage(1.0f - perc, minTimeDelta, maxTimeDelta));
            }
       );

        // Bottom
        CreateLegend(
            ref initialisedBottomLegends, prefabBottomLegend, numberOfBottomLegends,
            (text, index, perc) => 
            {
                text.text = string.Format("{0}", UnityUtilities.ApplyPercentage(perc, minTime, maxTime));
            }
        );
    }

    /// <summary>
    /// Destroy is deferred and meant for play mode, so DestroyImmediate is used when the graph is
    /// rebuilt from the editor. Clones are made under the prefab's own parent. update receives i /
    /// (n - 1), so five legends get 0, 0.25, 0.5, 0.75 and 1.
    /// </summary>
    static void CreateLegend<T>(ref T[] initialisedInstances, T prefabLegend,
        int numberOfLegends, Action<T, int, float> update) where T : Component
    {
        if(initialisedInstances != null)
        {
            foreach(T instance in initialisedInstances)
            {
                if(instance != null)
                {
                    if(Application.isPlaying)
                        Destroy(instance.gameObject);
                    else
                        DestroyImmediate(instance.gameObject);
                }
            }
            initialisedInstances = null;
        }

        initialisedInstances = new T[numberOfLegends];

        for(int i = 0; i < numberOfLegends; ++i)
        {
            if(initialisedInstances[i] == null)
            {
                T textInstance = Instantiate(prefabLegend, prefabLegend.transform.parent);
                initialisedInstances[i] = textInstance;
            }
        }

        // The prefab shares a parent with its clones, so it is hidden while the clones are
        // switched on.
        prefabLegend.gameObject.SetActive(false);
        for(int i = 0; i < numberOfLegends; ++i)
        {
            T textInstance = initialisedInstances[i];
            textInstance.gameObject.SetActive(true);

            update(textInstance, i, (float)i / ((float)numberOfLegends - 1));
        }
    }

    /// <summary>
    /// Pairs one run with its own ranges, found in a single pass over its frames. A run with no
    /// frames keeps MaxValue minimums and MinValue maximums, which LoadGraph's Min and Max calls
    /// then pass over.
    /// </summary>
    struct ProcessedBenchmarkStats
    {
        public ZS_GameManagerClient.BenchmarkStats stats;

        public float minTimeDelta, maxTimeDelta;
        public float minTime, maxTime;

        public ProcessedBenchmarkStats(ZS_GameManagerClient.BenchmarkStats stats)
        {
            this.stats = stats;

            minTime = float.MaxValue;
            maxTime = float.MinValue;
            minTimeDelta = float.MaxValue;
            maxTimeDelta = float.MinValue;
            foreach(var frame in this.stats.frames)
            {
                minTimeDelta = Mathf.Min(minTimeDelta, frame.frameDelta);
                maxTimeDelta = Mathf.Max(maxTimeDelta, frame.frameDelta);
                minTime = Mathf.Min(minTime, frame.time);
                maxTime = Mathf.Max(maxTime, frame.time);
            }
        }
    }

    void LoadGraph()
    {
        List<ProcessedBenchmarkStats> mBenchmarks = new List<ProcessedBenchmarkStats>();
        // The relative path resolves against the process's working directory. Every file found is
        // parsed as BenchmarkStats JSON, whatever its extension.
        var files = Directory.EnumerateFiles("benchmark-results/");
        foreach(var file in files)
        {
            var stats = JsonUtility.FromJson<ZS_GameManagerClient.BenchmarkStats>(File.ReadAllText(file));
            mBenchmarks.Add(new ProcessedBenchmarkStats(stats));
        }
        benchmarks = mBenchmarks.ToArray();

        // Starting from the opposite extremes lets the first run set each bound. With no files,
        // the bounds stay at these extremes.
        minTimeDelta = float.MaxValue;
        maxTimeDelta = float.MinValue;
        minTime = float.MaxValue;
        maxTime = float.MinValue;
        foreach(var stats in benchmarks)
        {
            minTimeDelta = Mathf.Min(minTimeDelta, stats.minTimeDelta);
            maxTimeDelta = Mathf.Max(maxTimeDelta, stats.maxTimeDelta);
            minTime = Mathf.Min(minTime, stats.minTime);
            maxTime = Mathf.Max(maxTime, stats.maxTime);
        }
    }
}
