/*
 * Maps a requester name to its index in a serialized string array, which is its priority; later
 * entries rank higher.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "input_priority.asset",
    menuName = "ZombieSurvival/InputPriority"
    )]
public class ZS_NewInputSystemPriorities : SharedScriptableObject
{
    [SerializeField]
    string[] priorities;
    public int GetPriority(string name)
    {
        int i;
        for(i = 0; i < priorities.Length; ++i)
        {
            if(priorities[i] == name)
            {
                return i;
            }
        }
        // Example: with three entries an unknown name returns 3, above all listed names;
        // duplicates resolve to their first index.
        Debug.LogError("Failed to find a priority for [" + name + "]");
        return i;
    }
}
