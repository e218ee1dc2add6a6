/*
 * On Awake it looks for a command-line argument starting with -benchmark and loads the matching
 * benchmark script from Resources/Benchmarks. The first script found is instantiated under this
 * object, and the object is kept across scene loads. Status reports from the benchmark are logged
 * at the matching severity and kept in currentStatus for the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ZS_BenchmarkInitialiser : ZS_MonoBehaviour
{
    [SerializeField]
    private bool executeInEditor = true;
    [SerializeField][ReadOnly]
    private string currentStatus = "Not running";
    [SerializeField]
    private string[] editorArguments;
    private ZS_BenchmarkScript benchmarkScript;

    protected void Awake()
    {

        var commandArgs = Environment.GetCommandLineArgs();
        for (int i = 0; i < commandArgs.Length; i++)
        {
            var arg = commandArgs[i];
            // Check if the argument is benchmark
            if (arg.StartsWith("-benchmark"))
            {
                
                // If there is no '=', IndexOf returns -1 and the index becomes 0, so the whole
                // argument is used as the name; -benchmark=Basic gives Basic.
                var index = arg.IndexOf('=') + 1;

                string benchmarkFileName = arg.Substring(index);
                var scriptName = Resources.Load<ZS_BenchmarkScript>("Benchmarks/" + benchmarkFileName);
                if (scriptName == null)
                {
                    Debug.LogError($"The given argument {arg} can't be used for benchmarks, couldn't find a benchmark script for it");
                    // A name with no matching resource is logged and the scan goes on to the
                    // remaining arguments.
                    continue;
                }

                StartBenchmark(scriptName);
                // Only the first argument that loads a script starts a benchmark.
                return;
            }
        }

    }

    private void StartBenchmark(ZS_BenchmarkScript script)
    {
        var benchmark = Instantiate(script, transform);
        DontDestroyOnLoad(gameObject);
        benchmark.StartBenchmark(UpdateBenchmarkSatus);

    }

    private void UpdateBenchmarkSatus(string status, ZS_BenchmarkScript.StatusType type)
    {
        switch (type)
        {
            case ZS_BenchmarkScript.StatusType.Info:
                Debug.Log($"Benchmark:{status}");
                break;

            case ZS_BenchmarkScript.StatusType.Warning:
                Debug.LogWarning($"Benchmark:{status}");
                break;

            case ZS_BenchmarkScript.StatusType.Error:
                Debug.LogError($"Benchmark:{status}");
                break;
            default:
                // Any StatusType value not handled above throws.
                throw new Exception($"Enum hasn't been dealt with {type}");

        }

        currentStatus = status;
    }
}
