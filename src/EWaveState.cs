/// <summary>
/// Four wave states numbered in declared order, starting with StartOfTheGame at zero.
/// </summary>
public enum EWaveState
{
	StartOfTheGame,
	BuildPhase,
	StartingWavePhase,
	WavePhase
}
