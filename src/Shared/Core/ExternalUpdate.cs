using UnityEngine;

public interface IOnExternalUpdate
{
	void OnExternalUpdate();
}

public interface IOnExternalLateUpdate
{
	void OnExternalLateUpdate();
}

public interface IOnExternalFixedUpdate
{
	void OnExternalFixedUpdate();
}

/// <summary>
/// A relay on a game object: the objects that asked for it through SetCallback are called once a
/// frame while the relay is enabled, by one hidden runner instead of an engine message each.
/// </summary>
public abstract class ExternalUpdateRelay<TCallback> : MonoBehaviour, ExternalUpdateRunner.IRelay where TCallback : class
{
	private readonly CallbackListeners<TCallback> callbacks = new CallbackListeners<TCallback>();
	private bool isRunning;

	public void SetCallback(TCallback callback, bool enable = true)
	{
		if (enable)
			callbacks.Add(callback);
		else
			callbacks.Remove(callback);
		UpdateRunning();
	}

	protected void OnEnable()
	{
		UpdateRunning();
	}

	protected void OnDisable()
	{
		UpdateRunning();
	}

	internal abstract ExternalUpdateRunner.EPhase Phase { get; }

	protected abstract void Call(TCallback callback);

	void ExternalUpdateRunner.IRelay.Run()
	{
		callbacks.Call(Call);
	}

	/// <summary>
	/// The relay is run while it is enabled on an active object and has a callback.
	/// </summary>
	private void UpdateRunning()
	{
		bool shouldRun = callbacks.Count > 0 && isActiveAndEnabled;
		if (shouldRun == isRunning)
			return;

		isRunning = shouldRun;
		if (shouldRun)
			ExternalUpdateRunner.Add(Phase, this);
		else
			ExternalUpdateRunner.Remove(Phase, this);
	}
}

public class ExternalUpdate : ExternalUpdateRelay<IOnExternalUpdate>
{
	internal override ExternalUpdateRunner.EPhase Phase => ExternalUpdateRunner.EPhase.Update;

	protected override void Call(IOnExternalUpdate callback)
	{
		callback.OnExternalUpdate();
	}
}

public class ExternalLateUpdate : ExternalUpdateRelay<IOnExternalLateUpdate>
{
	internal override ExternalUpdateRunner.EPhase Phase => ExternalUpdateRunner.EPhase.LateUpdate;

	protected override void Call(IOnExternalLateUpdate callback)
	{
		callback.OnExternalLateUpdate();
	}
}

public class ExternalFixedUpdate : ExternalUpdateRelay<IOnExternalFixedUpdate>
{
	internal override ExternalUpdateRunner.EPhase Phase => ExternalUpdateRunner.EPhase.FixedUpdate;

	protected override void Call(IOnExternalFixedUpdate callback)
	{
		callback.OnExternalFixedUpdate();
	}
}

/// <summary>
/// The hidden behaviour, kept across scene loads, whose engine messages run the enabled relays.
/// It is made when the first relay starts running, and made again if it was destroyed.
/// </summary>
internal sealed class ExternalUpdateRunner : MonoBehaviour
{
	internal interface IRelay
	{
		void Run();
	}

	public enum EPhase
	{
		Update,
		LateUpdate,
		FixedUpdate,
	}

	private static readonly CallbackListeners<IRelay>[] relays =
	{
		new CallbackListeners<IRelay>(),
		new CallbackListeners<IRelay>(),
		new CallbackListeners<IRelay>(),
	};

	private static ExternalUpdateRunner instance;

	public static void Add(EPhase phase, IRelay relay)
	{
		relays[(int)phase].Add(relay);

		if (instance == null)
		{
			var gameObject = new GameObject("ExternalUpdateRunner");
			gameObject.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(gameObject);
			instance = gameObject.AddComponent<ExternalUpdateRunner>();
		}
	}

	public static void Remove(EPhase phase, IRelay relay)
	{
		relays[(int)phase].Remove(relay);
	}

	private static void Run(EPhase phase)
	{
		relays[(int)phase].Call(relay => relay.Run());
	}

	private void Update()
	{
		Run(EPhase.Update);
	}

	private void LateUpdate()
	{
		Run(EPhase.LateUpdate);
	}

	private void FixedUpdate()
	{
		Run(EPhase.FixedUpdate);
	}
}
