/*
 * Limits how many sounds of each proximity entry run their proximity behaviour at once. Audio
 * controllers register into a static table keyed by their entry. Each frame the manager keeps, per
 * entry, the MaxCount sources nearest its own position enabled and disables the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZS_SoundProximityManager : ZS_MonoBehaviour
{
    /// <summary>
    /// Static, so shared by every manager instance; lists that become empty stay in the table and
    /// are skipped.
    /// </summary>
    private static Dictionary<ZS_SoundProximityEntry, List<ZS_AudioController>> sProximityList = new Dictionary<ZS_SoundProximityEntry, List<ZS_AudioController>>();

	private List<SortingStruct> sortingList = new List<SortingStruct>();

    public struct SortingStruct
    {
        public ZS_AudioController audioController;
        public float distance;
    }

    /// <summary>
    /// Sources without an entry are ignored, and the same source registered twice is listed twice.
    /// </summary>
    public static void Register( ZS_AudioController sound )
    {
        ZS_SoundProximityEntry entry = sound.SoundProximityEntry;

        if ( entry == null )
            // Not registered
            return;

        List<ZS_AudioController> list;
        if ( !sProximityList.TryGetValue( entry, out list ) )
        {
            list = new List<ZS_AudioController>();
            sProximityList[entry] = list;
        }

        list.Add( sound );
    }

    public static void Unregister( ZS_AudioController sound )
    {
        ZS_SoundProximityEntry entry = sound.SoundProximityEntry;

        if ( entry == null )
            // Not registered
            return;

        List<ZS_AudioController> list;
        if ( sProximityList.TryGetValue( entry, out list ) )
        {
            list.Remove( sound );
        }
    }

    private void LateUpdate()
    {
        if ( sProximityList.Count == 0 )
            // We have nothing to do here
            return;

        Vector3 position = transform.position;
        foreach ( KeyValuePair<ZS_SoundProximityEntry, List<ZS_AudioController>> pair in sProximityList )
        {
            ZS_SoundProximityEntry entry = pair.Key;
            List<ZS_AudioController> playingList = pair.Value;
            int audioCount = playingList.Count;

            if ( audioCount == 0 )
                // No listeners, no need to compute
                continue;

            int maxCount = entry.MaxCount;

            // Within the limit nothing needs sorting.
            if ( audioCount <= maxCount )
            {
                // We can enable the proximity for every source
                for ( int i = 0; i < audioCount; ++i )
                {
                    playingList[i].EnableProximity( true );
                }
                continue;
            }

            sortingList.Clear();

            for (int i=0; i < audioCount; ++i)
            {
                // Grows the list to twice the source count when it is too small, so the inserts
                // below do not reallocate.
                if ( sortingList.Capacity < audioCount )
                    sortingList.Capacity = audioCount * 2;
                
                SortingStruct item = new SortingStruct();
                item.audioController = playingList[i];

                // Squared distance keeps the order without a square root, and sources not playing
                // sort last.
                if ( item.audioController.IsProximityPlaying )
                    item.distance = ( position - item.audioController.transform.position ).sqrMagnitude;
                else
                    item.distance = float.MaxValue;

                // Only the first maxCount slots are kept sorted, which is enough to pick the
                // nearest. Example with maxCount 2 and distances 9, 1, 4: 9 gives [9], 1 goes
                // before 9 giving [1, 9], and 4 goes before 9 giving [1, 4, 9]. The sources at 1
                // and 4 are enabled and the one at 9 is disabled.
                bool inserted = false;
                int loopLimit = Mathf.Min( maxCount, sortingList.Count );
                for (int j=0; j < loopLimit; ++j)
                {
                    if ( sortingList[j].distance > item.distance )
                    {
                        sortingList.Insert( j, item );
                        inserted = true;
                        break;
                    }
                }
                
                if ( !inserted )
                {
                    sortingList.Add( item );
                }
            }

            // audioCount is above maxCount here, so both index ranges lie inside the list.
            int index;
            for (index = 0; index < maxCount; ++index )
            {
                sortingList[index].audioController.EnableProximity( true );
            }
            for ( ; index < audioCount; ++index )
            {
                sortingList[index].audioController.EnableProximity( false );
            }
        }
    }
}
