/*
 * Leaderboard filter for build type with two fixed entries. Selecting one broadcasts a
 * set-build-type event, and a received event of that type updates the caption.
 */
using UnityEngine.Events;

public class ZS_LeaderboardDropdownBuildType : ZS_LeaderboardDropdown
{
	private static readonly ZS_LeaderboardDropdown.EntryOptions[] sEntries = new ZS_LeaderboardDropdown.EntryOptions[2]
	{
    new EntryOptions("Dev build", 0),
    new EntryOptions("Gold build", 1)
  };

	protected override void OnInitialse()
	{
		base.OnInitialse();
		this.ListenForEvent<ZS_UIEvent_LeaderboardSetBuildType>(new UnityAction<ZS_UIEvent_LeaderboardSetBuildType>(this.OnEvent));
	}

	private void OnEvent(ZS_UIEvent_LeaderboardSetBuildType e)
	{
		this.SelectedChanged((int)e.buildType);
	}

	protected override ZS_LeaderboardDropdown.EntryOptions[] GetEntries()
	{
		return ZS_LeaderboardDropdownBuildType.sEntries;
	}

	public override void Selected(int index)
	{
		base.Selected(index);
		// Entry indices 0 and 1 are cast straight to EBuildType, so they must match that enum's
		// values.
		this.CallEvent(new ZS_UIEvent_LeaderboardSetBuildType((EBuildType)index));
	}
}
