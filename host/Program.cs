// The start: does the engine player's part at launch, then runs the frame loop.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    // Usage: Host [frames] [--data <folder>]
    public static int Main(string[] args)
    {
        int frames = 600;
        string data = "data";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (int.TryParse(args[i], out int n)) frames = n;
        }

        Application.SetDataFolder(data);
        Debug.Log("Data folder: " + Application.persistentDataPath);

        Assembly game = Assembly.Load("Game");
        RunInitialiseMethods(game, RuntimeInitializeLoadType.BeforeSceneLoad);
        BootScene.Create();
        RunInitialiseMethods(game, RuntimeInitializeLoadType.AfterSceneLoad);

        EngineLoop.RunFrames(frames);
        EngineLoop.Quit();
        Debug.Log("Ran " + Time.frameCount + " frames.");
        return 0;
    }

    static void RunInitialiseMethods(Assembly game, RuntimeInitializeLoadType when)
    {
        Type[] types;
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
