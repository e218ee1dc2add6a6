using UnityEngine;

/// <summary>A player's avatar has been loaded from the platform.</summary>
public interface IOnAvatarLoaded : GlobalCallbackSystem.GlobalCallbackInterface
{
	void OnAvatarLoaded(PlayerIdentity player, Sprite sprite);
}

/// <summary>The platform could not be started (e.g. its client isn't running).</summary>
public interface IOnPlatformFailedToInitialise : GlobalCallbackSystem.GlobalCallbackInterface
{
	void OnPlatformFailedToInitialise();
}

public class OnPlatformFailedToInitialiseHelper : GlobalCallbackSystem.CallbackSystemHelperBase<IOnPlatformFailedToInitialise>
{
	public static void Call()
	{
		OnPlatformFailedToInitialiseHelper helper = ObjectPoolingSystem.GetInstance<OnPlatformFailedToInitialiseHelper>();
		GlobalCallbackSystem.CallCallback(helper);
		helper.Release();
	}

	public override void Call(IOnPlatformFailedToInitialise callback)
	{
		callback.OnPlatformFailedToInitialise();
	}
}
