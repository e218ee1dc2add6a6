/*
 * Stores the last awakened instance in a static field, then detaches to the scene root and
 * persists across scene loads, since DontDestroyOnLoad acts on root objects.
 */
using UnityEngine;

public class UniStormSoundsParent : MonoBehaviour
{
	static UniStormSoundsParent instance;
	public UniStormSoundsParent Instance
	{
		get
		{ return instance; }
	}
	protected void Awake ()
	{
		instance = this;
		transform.SetParent (null);
		DontDestroyOnLoad (gameObject);
	}
}
