/*
 * Keeps a console list of rows in step with the client's zombie list, polling it every frame.
 * Update first destroys rows whose zombie is gone or dead, then clones the hidden template for
 * each zombie that has no row yet. A kill-all button deals maximum damage to every zombie in the
 * list.
 */
using System.Collections.Generic;

using UnityEngine.UI;

public class ZS_GameServerConsole_ZombieList : ZS_MonoBehaviour
{

    [UnityEngine.SerializeField]
    private ZS_GameServerConsole_ZombieListEntry prefab;

    [UnityEngine.SerializeField]
    private Button killallButton;


    /// <summary>
    /// Only cloned rows are stored here; each is linked to one zombie through its Zombie property.
    /// </summary>
    private List<ZS_GameServerConsole_ZombieListEntry> instances = new List<ZS_GameServerConsole_ZombieListEntry>();


    protected void Awake()
    {
        this.prefab.gameObject.SetActive(false);
        this.killallButton.onClick.AddListener(this.KillAllButtonPressed);
    }

    protected override void OnValidate()
    {
        base.OnValidate();
    }

    protected void Update()
    {
        List<ZS_ZombieController> zombies = SingletonBase<ZS_ZombieManagerClient>.Instance.Zombies;

        // Remove any instances no longer valid
        for (int i = 0; i < this.instances.Count; ++i)
        {
            if (!this.instances[i].IsValid())
            {
                UnityEngine.GameObject.Destroy(this.instances[i].gameObject);
                this.instances.RemoveAt(i);
                // Stepping the index back after RemoveAt keeps the element that moved into slot i
                // from being skipped.
                i--;
            }
        }

        // Add entries for each zombie and turn on
        foreach (ZS_ZombieController zombie in zombies)
        {
            bool alreadyExists = false;
            foreach (ZS_GameServerConsole_ZombieListEntry instance in this.instances)
            {
                // The lookup is linear over all rows for each zombie, so one frame costs rows
                // times zombies comparisons.
                if (instance.Zombie == zombie)
                {
                    alreadyExists = true;
                    break;
                }
            }

            if (!alreadyExists)
            {
                ZS_GameServerConsole_ZombieListEntry instance = UnityEngine.GameObject.Instantiate(this.prefab, this.prefab.transform.parent);
                // The zombie is set before activation so the row's first Update has a target.
                instance.Zombie = zombie;
                instance.gameObject.SetActive(true);
                this.instances.Add(instance);
            }
        }
    }

    private void KillAllButtonPressed()
    {
        List<ZS_ZombieController> zombies = SingletonBase<ZS_ZombieManagerClient>.Instance.Zombies;
        // Iterating from the end and re-checking the index against the current Count keeps every
        // access in range even if the list shrinks while zombies are damaged.
        for (int i = (zombies.Count - 1); i >= 0; --i)
        {
            if (i < zombies.Count)
            {
                // float.MaxValue damage is used as a kill, whatever the zombie's health.
                zombies[i].Health.TakeDamage(null, float.MaxValue, ZS_Vector3.zero, EDamageType.Unknown, null);
            }
        }
    }
}
