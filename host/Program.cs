// The start: does the engine player's part at launch, then runs the frame loop.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    // Usage: Host [frames] [--data <folder>]
    public static int Main(string[] args)
    {
        int frames = 600;
        string data = "data";
        // Arguments are read left to right: "--data" takes the next one as the folder, any integer
        // sets the frame count with a later one winning, and anything else is ignored; "Host 120
        // --data out" runs 120 frames on folder out.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (int.TryParse(args[i], out int n)) frames = n;
        }

        // The folder is set first, before it is logged and before any game code runs.
        Application.SetDataFolder(data);
        Debug.Log("Data folder: " + Application.persistentDataPath);

        Assembly game = Assembly.Load("Game");
        // Subscribed before BootScene.Create so that the boot scene's own load is logged as well.
        SceneManager.sceneLoaded += (scene, mode) => Debug.Log("Scene loaded: " + scene.name + " (" + mode + ")");
        // BeforeSceneLoad methods run before the boot scene exists and AfterSceneLoad ones run
        // after it, so each group finds the state it expects.
        RunInitialiseMethods(game, RuntimeInitializeLoadType.BeforeSceneLoad);
        BootScene.Create();
        RunInitialiseMethods(game, RuntimeInitializeLoadType.AfterSceneLoad);
        Debug.Log("Boot: graphics preset " + GlobalOptionsManager.CurrentOptions.graphicsPreset + ", language "
            + LocalisationManager.CurrentLanguage + ", kept objects: "
            + string.Join(", ", UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null
                && g.scene.name == "DontDestroyOnLoad").Select(g => g.name)));

        EngineLoop.RunFrames(frames);
        // Quit is skipped when the frame loop has already begun quitting.
        if (!Application.isQuitting) EngineLoop.Quit();
        // Paths are made relative to the data folder and sorted, so the listing reads the same on
        // every machine.
        Debug.Log("Ran " + Time.frameCount + " frames; active scene " + SceneManager.GetActiveScene().name + "; data files: "
            + string.Join(", ", Directory.GetFiles(Application.persistentDataPath, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(Application.persistentDataPath, f)).OrderBy(f => f)));
        return 0;
    }

    static void RunInitialiseMethods(Assembly game, RuntimeInitializeLoadType when)
    {
        Type[] types;
        // If some types fail to load, the ones that did load are still scanned; the null entries
        // for failed types are dropped.
        try { types = game.GetTypes(); }
        catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
        foreach (Type type in types)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var attribute = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                if (attribute == null || attribute.loadType != when) continue;
                Debug.Log("RuntimeInitializeOnLoadMethod: " + type.Name + "." + method.Name);
                method.Invoke(null, null);
            }
        }
    }
}
