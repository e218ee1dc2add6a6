/*
 * Each frame, while constraintActive is true and a target is set, copies the target's world
 * position and rotation onto this object. The flag starts off, so nothing moves until it is set.
 */
using UnityEngine;

public class ZS_SetPositionAndRotationFromTarget : ZS_MonoBehaviour
{
	[SerializeField]
	private Transform target;

	private bool constraintActiveVar = false;

	protected void Update() {
		if(constraintActiveVar && target != null) {
			var transform = this.transform;
			transform.position = target.position;
			transform.rotation = target.rotation;
		}
	}
	public Transform Target {
		set {
			target = value;
		}
	}
	public bool constraintActive {
		get {
			return constraintActiveVar;
		}

		set {
			constraintActiveVar = value;
		}
	}
}
