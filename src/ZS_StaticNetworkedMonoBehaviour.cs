/*
 * Gives a networked behaviour a fixed instance ID taken from an inspector field and offset into
 * the static ID range. This means the same serialized value yields the same ID wherever the scene
 * loads. OnValidate reports duplicate fields among loaded instances and checks that each derived
 * ID falls in the static type. AssignUniqueID picks the lowest free value.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ZS_StaticNetworkedMonoBehaviour : ZS_NetworkedMonoBehaviour
{
    [SerializeField]
    private int staticId = 0;

    protected override void Awake()
    {
        base.Awake();

        // For example, staticId 3 gives ID kStaticVals.min + 3.
        InstanceID = (ZS_InstanceID)(ZS_InstanceID.kStaticVals.min + staticId);
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        // Every ordered pair is compared, so each clash is logged twice, once from each side.
        ZS_StaticNetworkedMonoBehaviour[] instances = FindObjectsOfType<ZS_StaticNetworkedMonoBehaviour>();
        foreach (ZS_StaticNetworkedMonoBehaviour instance in instances)
        {
            foreach (ZS_StaticNetworkedMonoBehaviour instance2 in instances)
            {
                if (instance == instance2)
                    continue;

                if (instance.staticId == instance2.staticId)
                {
                    Debug.LogError("There are 2 static networked mono behaviours that have the same ID, " + instance.GetFullName() + " and " + instance2.GetFullName());
                }
            }

            // The check is made for every instance, with this passed as the context object.
            ZS_InstanceID.EnsureIsOfType(new ZS_InstanceID(ZS_InstanceID.kStaticVals.min + instance.staticId), ZS_InstanceID.EInstanceType.Static, this);
        }
    }

    /// <summary>
    /// Tries candidate values from 0 up to one below max - min and keeps the first value no other
    /// instance holds. The instance holding a taken value is dropped from the list, so later passes
    /// scan fewer entries. If every value is taken, staticId stays unchanged.
    /// </summary>
    [ContextMenu("AssignUniqueID")]
    public void AssignUniqueID()
    {
        var instances = new List<ZS_StaticNetworkedMonoBehaviour>(FindObjectsOfType<ZS_StaticNetworkedMonoBehaviour>());
        var range = ZS_InstanceID.kStaticVals.max - ZS_InstanceID.kStaticVals.min;
        for (int idIndex = 0; idIndex < range; idIndex++)
        {
            var wouldBeOk = true;
            for (int i = 0; i < instances.Count; i++)
            {
                var instance = instances[i];
                if (instance == this)
                {
                    instances.RemoveAt(i);
                    i--;
                    continue;
                }

                if (instance.staticId == idIndex)
                {
                    wouldBeOk = false;
                    instances.RemoveAt(i);
                    break;
                }
            }

            if (wouldBeOk)
            {
                staticId = idIndex;
                return;
            }
        }
    }
}
