/*
 * Keeps a global registry of networked behaviours: a flat list of every registration plus a
 * dictionary grouping them by instance id, whose per-id lists are recycled through a pooling
 * queue. Register, Unregister and ChangeId update both structures together. Lookups read only the
 * dictionary, and GetNetworkedObject logs an exception when one id maps to several objects. A
 * nested Unity performance test loads the mall scene under five graphics presets and records frame
 * markers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;

/// <summary>
/// Global container for the networked instances.
/// </summary>
public static class ZS_NetworkComponentContainer
{
    /// <summary>
    /// Emptied per-id lists waiting for reuse; only Unregister fills it, and only for valid ids.
    /// </summary>
    private static Queue<List<ZS_NetworkedMonoBehaviour>> sPoolingQueue = new Queue<List<ZS_NetworkedMonoBehaviour>>();

    /// <summary>
    /// Remove takes out only the first matching entry, so a behaviour registered twice stays listed
    /// once after one unregister.
    /// </summary>
    public static List<ZS_NetworkedMonoBehaviour> sNetworkedInstanceList = new List<ZS_NetworkedMonoBehaviour>();
    /// <summary>
    /// Entries for invalid ids are never removed, even when their list empties, so such a list may
    /// have a count of zero.
    /// </summary>
    public static Dictionary<ZS_InstanceID, List<ZS_NetworkedMonoBehaviour>> sSortedIds = new Dictionary<ZS_InstanceID, List<ZS_NetworkedMonoBehaviour>>();

    /// <summary>
    /// Shared builder for GetNetworkedObject, cleared before and after each use.
    /// </summary>
    private static StringBuilder sStringHelper = new StringBuilder();

    /// <summary>
    /// When the pool is empty this returns a new list with capacity 1, since most ids hold a single
    /// object; otherwise it returns a recycled list after clearing it.
    /// </summary>
    private static List<ZS_NetworkedMonoBehaviour> GetQueue()
    {
        if (sPoolingQueue.Count == 0)
        {
            return new List<ZS_NetworkedMonoBehaviour>(1);
        }
        else
        {
            List<ZS_NetworkedMonoBehaviour> behaviours = sPoolingQueue.Dequeue();
            behaviours.Clear();
            return behaviours;
        }
    }

    /// <summary>
    /// Register new network instance. Also updates the pools, for quick access
    /// </summary>
    public static void RegisterNetworkedMonoBehaviour(ZS_NetworkedMonoBehaviour monoBehaviour, ZS_InstanceID id)
    {
        sNetworkedInstanceList.Add(monoBehaviour);

        List<ZS_NetworkedMonoBehaviour> behaviours;

        // The first registration of an id takes a list from the pool and stores it under that id.
        if (!sSortedIds.TryGetValue(id, out behaviours))
        {
            behaviours = GetQueue();
            sSortedIds[id] = behaviours;
        }

        behaviours.Add(monoBehaviour);

        int count = behaviours.Count;

        // A second object under a valid id is still added, and then the names of all of them are
        // logged; invalid ids may be shared by any number of objects without logging.
        if(behaviours.Count > 1)
        {
            if (id.IsValid())
            {
                string debugText = "";

                for (int i = 0; i < count; i++)
                {
                    debugText += UnityUtilities.GetFullName(behaviours[i]) + ", ";
                }

                DebugWrapper.LogException($"Trying to register a networked object with an id that has multiple assigned objects\ninstance={id}, type={id.InstanceType()}, there are count={count}, extra={debugText}");
            }
        }
    }

    /// <summary>
    /// Remove a networked instance, also update the pools
    /// </summary>
    public static void UnregisterNetworkedMonoBehaviour(ZS_NetworkedMonoBehaviour monoBehaviour, ZS_InstanceID id)
    {
        // This runs even when the id lookup below fails.
        sNetworkedInstanceList.Remove(monoBehaviour);

        List<ZS_NetworkedMonoBehaviour> behaviours;

        if (sSortedIds.TryGetValue(id, out behaviours))
        {
            behaviours.Remove(monoBehaviour);

            // A list is recycled only when it is empty and its id is valid; for example,
            // unregistering the last object under a valid id moves its list back to the pool.
            if(behaviours.Count == 0 && id.IsValid())
            {
                sPoolingQueue.Enqueue(behaviours);
                sSortedIds.Remove(id);
            }
        }
        else
        {
            // By this point the behaviour has already been removed from the flat list.
            UnityEngine.Debug.LogError("Trying to unregister a mono behaviour that has never been registered");
        }
    }

    /// <summary>
    /// Quick method for updating all relevant pools when an id changes.
    /// Currently a bit lazy, but will remove and register again
    /// </summary>
    public static void ChangeId(ZS_NetworkedMonoBehaviour monoBehaviour, ZS_InstanceID before, ZS_InstanceID now)
    {
        // Unregistering first matters: when before equals now, registering first would add a
        // duplicate and log an exception.
        UnregisterNetworkedMonoBehaviour(monoBehaviour, before);
        RegisterNetworkedMonoBehaviour(monoBehaviour, now);
    }

    /// <summary>
    /// Returns the instance with the specific id. If there are multiple ids, it will generate a callstack
    /// </summary>
    public static ZS_NetworkedMonoBehaviour GetNetworkedObject(ZS_InstanceID instance)
    {
        List<ZS_NetworkedMonoBehaviour> objects;

        if (sSortedIds.TryGetValue(instance, out objects))
        {
            int count = objects.Count;

            // A count of zero, possible for an empty invalid-id entry, skips both branches and
            // returns null.
            if(count == 1)
            {
                return objects[0];
            }
            else if(count > 1)
            {
                // For duplicates, each object is described with its full name, its owner and the
                // connected player's index, or "null" when no player is found.
                sStringHelper.Clear();

                for (int i = 0; i < count; i++)
                {
                    ZS_NetworkedMonoBehaviour behaviour = objects[i];
                    PlayerIdentity owner = behaviour.Owner;
                    ZS_GameManagerClient.ConnectedPlayer player = ZS_GameManagerClient.Instance.GetConnectedPlayer(owner);

                    sStringHelper.AppendFormat("{0}, ", $"{UnityUtilities.GetFullName(behaviour)} - {owner} - {(player != null ? player.connectedPlayer.index.ToString() : "null")}");
                }

                DebugWrapper.LogException($"Trying to get a networked object with an id that has multiple assigned objects\ninstance={instance}, type={instance.InstanceType()}, there are count={count}, building count={ZS_BuildingManager.Instance.BuildingCount()}, extra={sStringHelper}");
                sStringHelper.Clear();
                // Returns the earliest registered of the duplicates.
                return objects[0];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns how many instances there are with the specific id
    /// </summary>
    public static int GetNetworkedObjectCount(ZS_InstanceID instance)
    {
        List<ZS_NetworkedMonoBehaviour> objects;

        if (sSortedIds.TryGetValue(instance, out objects))
        {
            // This may be zero for an empty invalid-id entry.
            return objects.Count;
        }

        return 0;
    }

    /// <summary>
    /// String of type paths to all objects with this id
    /// </summary>
    public static string GetNetworkedObjectPaths(ZS_InstanceID instance)
    {
        List<ZS_NetworkedMonoBehaviour> objects;

        if (sSortedIds.TryGetValue(instance, out objects))
        {
            // Each name is followed by ", ". An empty entry yields an empty string, while "EMPTY"
            // means the id has no entry at all.
            string output = "";

            foreach(var obj in objects)
            {
                output += $"{UnityUtilities.GetFullName(obj)}, ";
            }

            return output;
        }

        return "EMPTY";
    }

    /// <summary>
    /// Returns true if id is currently registered and count > 0
    /// </summary>
    public static bool DoesIDExists(ZS_InstanceID id)
    {
        List<ZS_NetworkedMonoBehaviour> objects;

        if (sSortedIds.TryGetValue(id, out objects))
        {
            // The count check is needed because empty lists under invalid ids stay in the
            // dictionary.
            return objects.Count > 0;
        }

        return false;
    }

    /// <summary>
    /// Unity performance test that measures the mall scene once per graphics preset at the current
    /// screen resolution.
    /// </summary>
    public class ScenePerforamnceTest : PerformanceTester
    {
        public static OptionsContainer[] Options
        {
            get
            {
                var container = new List<OptionsContainer>();

                var options = GlobalOptionsManager.CurrentOptions;

                // The frame rate is uncapped and vsync turned off before the presets are applied,
                // VeryLow through Ultra, with options added after each one, giving five entries.
                options.gameSettings.targetFPS = GameSettings.FPSTarget.Infinite;
                options.windowSettings.vsync = false;

                GlobalOptionsManager.ApplyGraphicsPreset(ref options, GraphicsPreset.VeryLow);
                container.Add(options);

                GlobalOptionsManager.ApplyGraphicsPreset(ref options, GraphicsPreset.Low);
                container.Add(options);

                GlobalOptionsManager.ApplyGraphicsPreset(ref options, GraphicsPreset.Medium);
                container.Add(options);

                GlobalOptionsManager.ApplyGraphicsPreset(ref options, GraphicsPreset.High);
                container.Add(options);

                GlobalOptionsManager.ApplyGraphicsPreset(ref options, GraphicsPreset.Ultra);
                container.Add(options);

                return container.ToArray();
            }
        }

        public static Vector2Int[] Resolutions
        {
            get
            {
                // A single entry, so the test runs five cases, one per preset.
                return new Vector2Int[] { new Vector2Int(Screen.width, Screen.height) };

            }
        }


        /// <summary>
        /// NUnit timeouts are in milliseconds, so this allows ten minutes.
        /// </summary>
        [UnityTest]
        [Timeout(600000)]
        public IEnumerator MallScene(
            [ValueSource(nameof(Options))] OptionsContainer option,
            [ValueSource(nameof(Resolutions))] Vector2Int resolution)
        {
            SceneManager.LoadScene(Scenes.Level_mall, LoadSceneMode.Single);
            
            Scene scene = SceneManager.GetSceneByName(Scenes.Level_mall);

            int timeout = 0;

            // Waits at most 100 frames; if the scene still isn't loaded, the test goes on anyway.
            while (!scene.isLoaded && timeout++ < 100)
            {
                yield return null;
            }

            // Saved so the settings can be restored once measuring ends.
            var startingOptions = GlobalOptionsManager.CurrentOptions;

            option.windowSettings.resolutionWidth = resolution.x;
            option.windowSettings.resolutionHeight = resolution.y;

            GlobalOptionsManager.OnOptionsChanged(option, false, false);

            // Half a second of settling after the options change, so that time is not measured.
            float endTime = Time.time + 0.5f;

            while (Time.time < endTime)
            {
                yield return null;
            }

            // Markers are named scene-option-width:height and record every frame for four seconds.
            using (var marker = new Marker(this, $"{Scenes.Level_mall}-{option}-{resolution.x}:{resolution.y}"))
            {
                endTime = Time.time + 4f;

                while (Time.time < endTime)
                {
                    marker.Frame();
                    yield return null;
                }
            }

            GlobalOptionsManager.OnOptionsChanged(startingOptions, false, false);

            // An empty scene is made active first, since Unity won't unload the only loaded scene.
            var param = new CreateSceneParameters(LocalPhysicsMode.Physics3D);
            SceneManager.SetActiveScene(SceneManager.CreateScene("EmptyScene", param));
            AsyncOperation async = SceneManager.UnloadSceneAsync(Scenes.Level_mall);

            while (!async.isDone)
            {
                yield return null;
            }
        }
    }
}
