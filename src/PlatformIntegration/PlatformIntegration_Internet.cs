/*
 * Update, pumped each frame by the platform integration, compares the cached flag with
 * PlatformAccount.IsOnline and broadcasts any change through a pooled OnConnectionChangeHelper
 * that is released right after the call.
 */
using PlatformService;

namespace PlatformIntegration_Internet
{
	public interface IPlatformIntegration_OnConnectionChange : GlobalCallbackSystem.GlobalCallbackInterface
	{
		void OnConnectionChange(bool isConnected);
	}

	public class OnConnectionChangeHelper : GlobalCallbackSystem.CallbackSystemHelperBase<IPlatformIntegration_OnConnectionChange>
	{
		private bool isConnected;

		public static void Call(bool isConnected)
		{
			OnConnectionChangeHelper helper = ObjectPoolingSystem.GetInstance<OnConnectionChangeHelper>();
			// The helper is filled, sent and returned to the pool within this one call.
			helper.isConnected = isConnected;
			GlobalCallbackSystem.CallCallback(helper);
			helper.Release();
		}

		public override void Call(IPlatformIntegration_OnConnectionChange callback)
		{
			callback.OnConnectionChange(isConnected);
		}
	}

	/// <summary>
	/// The connection to the platform's online services. Listeners hear of every change, and of the
	/// current state when they register.
	/// </summary>
	public class Internet
	{
		private bool isConnectedToOnline;

		public Internet()
		{
			// The flag is seeded from the account at construction, so Update announces only
			// changes made after that.
			isConnectedToOnline = PlatformAccount.IsOnline;
			GlobalCallbackSystem.AddInitialState<IPlatformIntegration_OnConnectionChange>(InitialState);
		}

		public bool IsConnectedToOnline { get { return isConnectedToOnline; } }

		private void InitialState(IPlatformIntegration_OnConnectionChange callback)
		{
			callback.OnConnectionChange(isConnectedToOnline);
		}

		internal void Update()
		{
			if (isConnectedToOnline != PlatformAccount.IsOnline)
			{
				// Flipping the bool makes it match the account's state, and at most one change is
				// sent per frame.
				isConnectedToOnline = !isConnectedToOnline;
				OnConnectionChangeHelper.Call(isConnectedToOnline);
			}
		}
	}
}
