/*
 * Builds a custom-wave editor for the server console, with one amount field per existing zombie
 * type and one toggle per spawn area. Awake clones a template row for each type and each area,
 * finds the row's widgets by name through ObjectMap, and keeps them in the entries arrays. Add
 * collects the positive amounts and the ticked areas and passes them to the wave server as a
 * custom wave; Clear asks the server to drop its custom waves. Both buttons, and every enable,
 * reset the editor to zeros and unticked areas.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ZS_GameServerConsole_CustomWave : ZS_MonoBehaviour
{

    [System.Serializable]
    private struct ZombieList
    {
        [System.Serializable]
        public struct Entry
        {
            public ObjectMap instance;
            public Text nameField;
            public InputField inputField;
            public EZombieType zombieType;
        }


        public ObjectMap prefab;
        public RectTransform parent;
        public string nameFieldName;
        public string inputFieldName;

        /// <summary>
        /// A property rather than a field, so it is not serialized; it is filled only in Awake and
        /// is empty until then.
        /// </summary>
        public ZombieList.Entry[] entries { get; set; }
    }

    [System.Serializable]
    private struct SpawnList
    {
        [System.Serializable]
        public struct Entry
        {
            public ObjectMap instance;
            public Text nameField;
            public Toggle toggleField;
            public ZS_SpawnArea spawn;
        }


        public ObjectMap prefab;
        public RectTransform parent;
        public string nameFieldName;
        public string toggleFieldName;

        public SpawnList.Entry[] entries { get; set; }
    }


    [SerializeField]
    private ZS_GameServerConsole_CustomWave.ZombieList zombieList;

    [SerializeField]
    private ZS_GameServerConsole_CustomWave.SpawnList spawnList;

    [SerializeField]
    private Button buttonAdd;

    [SerializeField]
    private Button buttonClear;


    protected void Awake()
    {
        // One row is made per type returned here, in the order returned.
        EZombieType[] types = SingletonBase<ZS_ZombieManagerServer>.Instance.GetZombieTypesThatExist();
        this.zombieList.entries = new ZS_GameServerConsole_CustomWave.ZombieList.Entry[types.Length];

        int i = 0;
        foreach (EZombieType type in types)
        {
            ZS_GameServerConsole_CustomWave.ZombieList.Entry entry = new ZS_GameServerConsole_CustomWave.ZombieList.Entry();

            ObjectMap map = Instantiate(this.zombieList.prefab, this.zombieList.parent);
            entry.instance = map;
            // The name and input widgets are looked up inside the clone by the names set in the
            // inspector.
            map.GetElement(ref entry.nameField, this.zombieList.nameFieldName);
            map.GetElement(ref entry.inputField, this.zombieList.inputFieldName);

            entry.nameField.text = type.ToString();

            entry.zombieType = type;

            this.zombieList.entries[i++] = entry;
        }

        // The template is hidden only after all clones are made, so every clone is created from an
        // active template and starts active.
        this.zombieList.prefab.gameObject.SetActive(false);

        ZS_SpawnArea[] spawns = ZS_SpawnArea.sSpawnAreas.ToArray();
        // Areas are sorted by name with string.CompareTo, so rows appear in name order.
        Array.Sort(spawns, delegate (ZS_SpawnArea lhs, ZS_SpawnArea rhs) { return lhs.name.CompareTo(rhs.name); });

        this.spawnList.entries = new ZS_GameServerConsole_CustomWave.SpawnList.Entry[spawns.Length];

        i = 0;
        foreach (ZS_SpawnArea spawn in spawns)
        {
            ZS_GameServerConsole_CustomWave.SpawnList.Entry entry = new ZS_GameServerConsole_CustomWave.SpawnList.Entry();

            ObjectMap map = Instantiate(this.spawnList.prefab, this.spawnList.parent);
            entry.instance = map;
            map.GetElement(ref entry.nameField, this.spawnList.nameFieldName);
            map.GetElement(ref entry.toggleField, this.spawnList.toggleFieldName);

            entry.nameField.text = spawn.name;

            entry.spawn = spawn;

            this.spawnList.entries[i++] = entry;
        }

        this.spawnList.prefab.gameObject.SetActive(false);

        this.buttonAdd.onClick.AddListener(this.AddButtonPressed);
        this.buttonClear.onClick.AddListener(this.ClearButtonPressed);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    /// <summary>
    /// Awake runs before the first OnEnable, so the entries arrays exist by the time Clear resets
    /// them here.
    /// </summary>
    protected void OnEnable()
    {
        this.Clear();
    }


    private void AddButtonPressed()
    {
        List<KeyValuePair<EZombieType, int>> customWave = new List<KeyValuePair<EZombieType, int>>();

        foreach (ZS_GameServerConsole_CustomWave.ZombieList.Entry entry in this.zombieList.entries)
        {
            int amount;
            // Fields that do not parse or hold zero or less are skipped; e.g. "3" adds that type
            // with 3, while "0" or "x" adds nothing.
            if (int.TryParse(entry.inputField.text, out amount))
            {
                if (amount > 0)
                {
                    customWave.Add(new KeyValuePair<EZombieType, int>(entry.zombieType, amount));
                }
            }
        }

        // With no usable amounts, nothing is sent and the inputs are left as typed so they can be
        // corrected.
        if (customWave.Count == 0)
        {
            Debug.LogWarning("No actual zombies selected, try again", this);
            return;
        }

        // If no area is ticked, an empty list is passed; the next-wave display lists such waves as
        // "Random".
        List<ZS_SpawnArea> areas = new List<ZS_SpawnArea>();
        foreach (ZS_GameServerConsole_CustomWave.SpawnList.Entry entry in this.spawnList.entries)
        {
            if (entry.toggleField.isOn)
            {
                areas.Add(entry.spawn);
            }
        }

        ZS_WaveSystemServer server = SingletonBase<ZS_WaveSystemServer>.Instance;
        server.AddCustomWave(customWave, areas);

        // The editor is reset only after a wave was handed to the server.
        this.Clear();
    }

    private void ClearButtonPressed()
    {
        ZS_WaveSystemServer server = SingletonBase<ZS_WaveSystemServer>.Instance;
        // Only the server's custom waves are cleared here; the editor fields are reset separately
        // by Clear.
        server.ClearCustom();

        this.Clear();
    }


    private void Clear()
    {
        // Each entry is a struct copy, but its widget fields are references, so setting the text
        // changes the real UI.
        foreach (ZS_GameServerConsole_CustomWave.ZombieList.Entry entry in this.zombieList.entries)
        {
            entry.inputField.text = "0";
        }

        foreach (ZS_GameServerConsole_CustomWave.SpawnList.Entry entry in this.spawnList.entries)
        {
            entry.toggleField.isOn = false;
        }
    }
}
