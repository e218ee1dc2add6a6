/*
 * Leaderboard filter for levels, built from the global level list rather than a fixed table. Each
 * entry carries the level's own index field, so selection and caption lookup use that value and
 * not the position in the list.
 */
using UnityEngine.Events;

public class ZS_LeaderboardDropdownMap : ZS_LeaderboardDropdown
{
  private static ZS_LeaderboardDropdown.EntryOptions[] sEntries;

  protected override void OnInitialse()
  {
    base.OnInitialse();
    this.ListenForEvent<ZS_UIEvent_LeaderboardSetLevelIndex>(new UnityAction<ZS_UIEvent_LeaderboardSetLevelIndex>(this.OnEvent));
  }

  private void OnEvent(ZS_UIEvent_LeaderboardSetLevelIndex e)
  {
    this.SelectedChanged(e.levelIndex);
  }

  protected override ZS_LeaderboardDropdown.EntryOptions[] GetEntries()
  {
    // Built once and cached in a static field shared by all instances; later calls return the same
    // array.
    if (ZS_LeaderboardDropdownMap.sEntries == null)
    {
      ZS_LevelInformation[] allLevels = ZS_GlobalList.GetAllLevels();
      ZS_LeaderboardDropdownMap.sEntries = new ZS_LeaderboardDropdown.EntryOptions[allLevels.Length];
      for (int index = 0; index < allLevels.Length; ++index)
        ZS_LeaderboardDropdownMap.sEntries[index] = new ZS_LeaderboardDropdown.EntryOptions((string) allLevels[index].levelDisplayName, allLevels[index].index);
    }
    return ZS_LeaderboardDropdownMap.sEntries;
  }

  public override void Selected(int index)
  {
    base.Selected(index);
    // The level index is broadcast unchanged, since the entries already hold level indices.
    this.CallEvent(new ZS_UIEvent_LeaderboardSetLevelIndex(index));
  }
}
