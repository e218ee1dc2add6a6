/*
 * Reports whether the pointer is over any of a set of UI objects, each of which is tracked by its
 * own ZS_TrackMouseOver.
 */
using UnityEngine;

public class ZS_TrackMouseOverCollection : ZS_MonoBehaviour
{
	[SerializeField] RectTransform[]		objectsToTrack;
	ZS_TrackMouseOver[]						collections;

	public bool MouseOver
	{
		get
		{
			foreach (ZS_TrackMouseOver collection in collections)
			{
				if (collection != null && collection.MouseOver)
				{
					return true;
				}
			}

			return false;
		}
	}


	protected void Awake()
	{
		this.collections = new ZS_TrackMouseOver[objectsToTrack.Length];

		// Reuses a tracker already on the object or adds one. A null entry leaves an empty slot,
		// which MouseOver skips.
		for (int c = 0; c < objectsToTrack.Length; c++)
		{
			if (objectsToTrack[c] != null)
			{
				GameObject go = objectsToTrack[c].gameObject;
				collections[c] = go.GetComponent<ZS_TrackMouseOver>();

				if (collections[c] == null)
				{
					collections[c] = go.AddComponent<ZS_TrackMouseOver>();
				}
			}
		}
	}
}
