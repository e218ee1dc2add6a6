/*
 * Leaderboard filter for difficulty, offering four entries with indices 0 to 3 that are cast to
 * ZS_LevelInformation.Difficulty. Choosing one broadcasts a set-difficulty event, and a received
 * event of that type updates the caption.
 */
using UnityEngine.Events;

public class ZS_LeaderboardDropdownDifficulty : ZS_LeaderboardDropdown
{
  private static ZS_LeaderboardDropdown.EntryOptions[] sEntries;

  protected override void OnInitialse()
  {
    base.OnInitialse();
    this.ListenForEvent<ZS_UIEvent_LeaderboardSetDifficulty>(new UnityAction<ZS_UIEvent_LeaderboardSetDifficulty>(this.OnEvent));
  }

  private void OnEvent(ZS_UIEvent_LeaderboardSetDifficulty e)
  {
    this.SelectedChanged((int) e.difficulty);
  }

  protected override ZS_LeaderboardDropdown.EntryOptions[] GetEntries()
  {
    // The array is built on the first call and then shared by every instance through the static
    // field; the names are passed to the entry text exactly as written below.
    if (ZS_LeaderboardDropdownDifficulty.sEntries == null)
      ZS_LeaderboardDropdownDifficulty.sEntries = new ZS_LeaderboardDropdown.EntryOptions[4]
      {
        new ZS_LeaderboardDropdown.EntryOptions("${{UI.HOST_ROOM.DIFFICULTY.EASY}}", 0),
        new ZS_LeaderboardDropdown.EntryOptions("${{UI.HOST_ROOM.DIFFICULTY.MEDIUM}}", 1),
        new ZS_LeaderboardDropdown.EntryOptions("${{UI.HOST_ROOM.DIFFICULTY.HARD}}", 2),
        new ZS_LeaderboardDropdown.EntryOptions("${{UI.HOST_ROOM.DIFFICULTY.VERY_HARD}}", 3)
      };
    return ZS_LeaderboardDropdownDifficulty.sEntries;
  }

  public override void Selected(int index)
  {
    base.Selected(index);
    // The index is cast straight to the enum, so entry indices must stay in line with its values.
    this.CallEvent(new ZS_UIEvent_LeaderboardSetDifficulty((ZS_LevelInformation.Difficulty) index));
  }
}
