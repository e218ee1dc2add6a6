/*
 * Lists statistics as text rows, adding a row from a hidden template the first time a name is
 * reported and rewriting that row on later changes. Rows are looked up by statistic name. Updates
 * are received only while the component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ZS_StatisticsUI : ZS_MonoBehaviour, ZS_IOnStatisticChanged
{
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private Transform listParent;
    [SerializeField]
    private string prefabString = "{0}: {1}";
    private Dictionary<string, Text> statisticList = new Dictionary<string, Text>();

    protected void Awake()
    {
        // The template itself stays hidden, and each clone is switched on when it is created.
        prefab.SetActive(false);
    }

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback<ZS_IOnStatisticChanged>(this);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback<ZS_IOnStatisticChanged>(this);
    }

    public void OnStatisticChanged(string statName, int before, int after)
    {
        Text t = null;
        if (statisticList.TryGetValue(statName, out t) == false)
        {
            GameObject gobj = Instantiate(prefab);
            gobj.SetActive(true);
            gobj.transform.SetParent(listParent);
            t = gobj.GetComponent<Text>();
            // The new row is stored under the statistic's name, so later changes to the same name
            // reuse it instead of adding a duplicate.
            statisticList[statName] = t;
        }
        // Only the new value is shown; with the default format, "Kills" and 5 give "Kills: 5".
        t.text = string.Format(prefabString, statName, after);
    }
}
