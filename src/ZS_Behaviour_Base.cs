/*
 * Base for weapon behaviours: finds the weapon component at Awake and keeps a table from event
 * names to handler lists. Subclasses register handlers by name through ListenForEvents, and
 * OnEvent runs them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZS_Behaviour_Base : ZS_MonoBehaviour
{
	[SerializeField]
	private bool isBehaviourEnabled = true;

	protected ZS_IWeaponBase weapon;

	private Dictionary<string, List<Action>> listenForEvents = new Dictionary<string, List<Action>>();

	protected virtual void Awake()
	{
		weapon = GetComponent<ZS_IWeaponBase>();
	}

	protected void ListenForEvents(string eventName, Action action)
	{
		// When the behaviour is disabled, the registration is dropped rather than stored, so
		// enabling it later does not bring it back; adding the same action twice makes it run
		// twice.
		if (isBehaviourEnabled)
		{
			List<Action> value;
			if (listenForEvents.ContainsKey(eventName))
			{
				value = listenForEvents[eventName];
			}
			else
			{
				value = new List<Action>();
				listenForEvents[eventName] = value;
			}
			value.Add(action);
		}
	}

	public void OnEvent(string eventName)
	{
		// Names with no handlers are ignored, and the handlers run in the order they were added.
		if (isBehaviourEnabled && listenForEvents.ContainsKey(eventName))
		{
			foreach (Action item in listenForEvents[eventName])
			{
				item();
			}
		}
	}

	public virtual void OnUnequip()
	{
	}

	public virtual void OnEquipped()
	{
	}
}
