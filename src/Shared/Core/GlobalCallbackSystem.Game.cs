/// <summary>
/// Named handles on the global listeners of the game's callbacks that are reached by name.
/// </summary>
public static partial class GlobalCallbackSystem
{
	public static readonly GlobalCallback<ZS_IOnXPChanged> IOnXPChanged = new GlobalCallback<ZS_IOnXPChanged>();
	public static readonly GlobalCallback<ZS_IOnDeathCountChanged> IOnDeathCountChanged = new GlobalCallback<ZS_IOnDeathCountChanged>();
	public static readonly GlobalCallback<ZS_IOnEffectManagerDisable> OnEffectManagerDisable = new GlobalCallback<ZS_IOnEffectManagerDisable>();
}
