using UnityEngine;

/// <summary>
/// One live behaviour of type T, reachable through Instance. Subclasses put their start-up in
/// OnAwake, which runs only on the instance that was kept.
/// </summary>
public abstract class SingletonBase<T> : SharedMonoBehaviour where T : SingletonBase<T>
{
	public static T Instance { get; private set; }

	/// <summary>
	/// Makes a game object named after T with the behaviour on it; it wakes at once and becomes
	/// the instance.
	/// </summary>
	protected static void CreateNewInstance()
	{
		new GameObject(typeof(T).Name).AddComponent<T>();
	}

	protected override void Awake()
	{
		base.Awake();

		if (!Claim())
			return;

		Instance = (T)this;
		OnAwake();
	}

	/// <summary>
	/// Whether this behaviour becomes the instance.
	/// </summary>
	protected abstract bool Claim();

	protected virtual void OnAwake()
	{
	}

	protected virtual void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}

/// <summary>
/// A singleton that lives in one scene: the newest behaviour replaces the instance.
/// </summary>
public abstract class Singleton<T> : SingletonBase<T> where T : SingletonBase<T>
{
	protected override bool Claim()
	{
		return true;
	}
}

/// <summary>
/// A singleton kept across scene loads. A copy that a later scene brings is destroyed, so the
/// first one stays.
/// </summary>
public abstract class PersistentSingleton<T> : SingletonBase<T> where T : SingletonBase<T>
{
	protected override bool Claim()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return false;
		}

		DontDestroyOnLoad(transform.root.gameObject);
		return true;
	}
}

/// <summary>
/// A plain object made once by Initialise; Instance is the object Initialise made.
/// </summary>
public abstract class SimpleSingleton<T> where T : SimpleSingleton<T>, new()
{
	public static T Instance { get; private set; }

	/// <summary>
	/// Makes the instance on the first call; later calls do nothing. Instance is set before
	/// OnInitialise runs, so code called from there can already reach it.
	/// </summary>
	public static void Initialise()
	{
		if (Instance != null)
			return;

		Instance = new T();
		Instance.OnInitialise();
	}

	protected virtual void OnInitialise()
	{
	}
}
