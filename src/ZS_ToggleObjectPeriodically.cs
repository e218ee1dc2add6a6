/*
 * Switches a target object on for turnOnFor seconds and off for turnOffFor seconds in a repeating
 * cycle based on game time.
 */
using UnityEngine;

public class ZS_ToggleObjectPeriodically : ZS_MonoBehaviour
{
	[ SerializeField ]
	private GameObject target;

	[ SerializeField ]
	private float turnOnFor;

	[ SerializeField ]
	private float turnOffFor;

	private bool lastState;

	protected void Start ()
	{
		lastState = target.activeSelf;
	}

	private void FixedUpdate ()
	{
		// The cycle length is the sum of both durations; the object is on while the wrapped time
		// is below turnOnFor.
		bool _currentState = ZS_Utilities.WrapNumber ( Time.time, 0, turnOnFor + turnOffFor ) < turnOnFor;
		if ( lastState != _currentState ) {
			// SetActive is called only when the state changes, and lastState is updated in the
			// same step.
			target.SetActive ( lastState = _currentState );
		}
	}
}
