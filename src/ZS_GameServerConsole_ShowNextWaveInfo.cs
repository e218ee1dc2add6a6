/*
 * Lists what the next wave will spawn, rebuilding the title and a set of text rows each time a
 * wave-status callback arrives while enabled. If the wave server has custom waves, one row is made
 * per zombie type per spawn group with its count and areas; otherwise rows come from the wave
 * information for the next wave number. Rows are clones of a hidden template under the same parent
 * and are all destroyed before each rebuild.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ZS_GameServerConsole_ShowNextWaveInfo : ZS_MonoBehaviour, ZS_IOnWaveStatusChanged
{

    [UnityEngine.SerializeField]
    private Text title;

    [UnityEngine.SerializeField]
    private Text entryPrefab;


    /// <summary>
    /// Holds only the cloned rows so they can be destroyed on the next rebuild without touching the
    /// template.
    /// </summary>
    private List<Text> entries = new List<Text>();


    protected void Awake()
    {
        this.entryPrefab.gameObject.SetActive(false);
    }

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnWaveStatusChanged>(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnWaveStatusChanged>(this);
    }


    void ZS_IOnWaveStatusChanged.OnWaveStatusChanged(int currentWave, int nextWave, EWaveState previousWaveStatus, EWaveState waveStatus)
    {
        // The server singleton is read even though this callback receives the wave numbers,
        // because the custom-wave contents exist only on the server.
        ZS_WaveSystemServer server = SingletonBase<ZS_WaveSystemServer>.Instance;
        int baseHealth = ZS_WaveSystemClient.GetBaseZombieHealth(nextWave);

        // The title labels the next wave and derives health from it.
        this.title.text = string.Format("NextWave: wave-{0}, basehealth-{1}", nextWave, baseHealth);

        foreach (Text entry in this.entries)
        {
            Destroy(entry.gameObject);
        }
        this.entries.Clear();

        if (server.IsCustomWave)
        {
            foreach (ZS_WaveSystemServer.CustomWave.ToSpawn toSpawn in server.CustomWaveSpawn)
            {
                string areas = "";
                // A group with no areas, or a null area list, is shown as "Random".
                if (toSpawn.spawnAreas == null || toSpawn.spawnAreas.Count == 0)
                {
                    areas = "Random";
                }
                else
                {
                    foreach (ZS_SpawnArea area in toSpawn.spawnAreas)
                    {
                        // Each name is followed by ", ", including the last one.
                        areas += area.name + ", ";
                    }
                }

                foreach (KeyValuePair<EZombieType, int> type in toSpawn.zombies)
                {
                    // For example a type wanted 3 times at two areas gives "<type> x [3] at
                    // <area1>, <area2>, ".
                    string text = string.Format("{0} x [{1}] at {2}", type.Key, type.Value, areas);

                    Text entry = GameObject.Instantiate(this.entryPrefab, this.entryPrefab.transform.parent);
                    // Moving each new row to the end keeps rows in creation order within the
                    // parent.
                    entry.transform.SetAsLastSibling();
                    entry.text = text;
                    entry.gameObject.SetActive(true);

                    this.entries.Add(entry);
                }
            }

            // Custom waves replace the regular wave listing, so the regular rows are not added.
            return;
        }

        // The regular list is looked up by the next wave number from the callback, not by the
        // server's current wave.
        ZS_WaveInformation.Wave.ToSpawn[] toSpawns = server.GetWaveInformation(nextWave).toSpawn;
        foreach (ZS_WaveInformation.Wave.ToSpawn toSpawn in toSpawns)
        {
            // The amount leads, and the types follow inside brackets joined by ", ", e.g. amount 5
            // with two types gives "5 x [<type1>, <type2>]".
            string text = string.Format("{0} x [", toSpawn.amount);
            for (int i = 0; i < toSpawn.types.Length; ++i)
            {
                EZombieType type = toSpawn.types[i];
                if (i < toSpawn.types.Length - 1)
                {
                    text += type.ToString() + ", ";
                }
                else
                {
                    text += type.ToString() + "]";
                }
            }

            Text entry = GameObject.Instantiate(this.entryPrefab, this.entryPrefab.transform.parent);
            entry.transform.SetAsLastSibling();
            entry.text = text;
            entry.gameObject.SetActive(true);

            this.entries.Add(entry);
        }
    }
}
