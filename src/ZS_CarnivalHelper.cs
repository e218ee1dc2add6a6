/*
 * Forwards each Update to an overridable OnUpdate hook and offers static helpers that recursively
 * clear the static flag on transforms and all their descendants.
 */
using UnityEngine;

public class ZS_CarnivalHelper : ZS_MonoBehaviour
{
	protected new void Update()
	{
		OnUpdate();
	}
	
	protected virtual void OnUpdate()
	{
		
	}

	protected static void EnsureNotStatic(Transform t)
	{
		if (t.gameObject.isStatic)
			t.gameObject.isStatic = false;

		int childCount = t.childCount;
		for (int i = 0; i < childCount; ++i)
			EnsureNotStatic(t.GetChild(i));
	}

	protected static void EnsureNotStatic(Transform[] ts)
	{
		foreach (var t in ts)
		{
			if (t != null)
				EnsureNotStatic(t);
		}
	}
}
