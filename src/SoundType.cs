/// <summary>
/// Volume channels backed by int, from MasterVolume at 0 to UIVolume at 3.
/// </summary>
public enum SoundType : int
{
	MasterVolume,
	MusicVolume,
	EffectVolume,
	UIVolume
}
