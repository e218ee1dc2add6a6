/*
 * Leaderboard filter for play mode with two entries, indices 0 and 1, cast to
 * LeaderboardManager.EGamePlayMode on selection. Selection broadcasts a set-play-mode event, and a
 * received event of that type updates the caption.
 */
using UnityEngine.Events;

public class ZS_LeaderboardDropdownPlayMode : ZS_LeaderboardDropdown
{
  private static ZS_LeaderboardDropdown.EntryOptions[] sEntries;

  protected override void OnInitialse()
  {
    base.OnInitialse();
    this.ListenForEvent<ZS_UIEvent_LeaderboardSetPlayMode>(new UnityAction<ZS_UIEvent_LeaderboardSetPlayMode>(this.OnEvent));
  }

  private void OnEvent(ZS_UIEvent_LeaderboardSetPlayMode e)
  {
    this.SelectedChanged((int) e.playMode);
  }

  protected override ZS_LeaderboardDropdown.EntryOptions[] GetEntries()
  {
    // Created on the first call, then shared by every instance through the static field.
    if (ZS_LeaderboardDropdownPlayMode.sEntries == null)
      ZS_LeaderboardDropdownPlayMode.sEntries = new ZS_LeaderboardDropdown.EntryOptions[2]
      {
        new ZS_LeaderboardDropdown.EntryOptions("${{PLAY_MODE.SINGLE}}", 0),
        new ZS_LeaderboardDropdown.EntryOptions("${{PLAY_MODE.MULTI}}", 1)
      };
    return ZS_LeaderboardDropdownPlayMode.sEntries;
  }

  public override void Selected(int index)
  {
    base.Selected(index);
    this.CallEvent(new ZS_UIEvent_LeaderboardSetPlayMode((LeaderboardManager.EGamePlayMode) index));
  }
}
