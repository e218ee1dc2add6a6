/*
 * Holds only a serialized field of view, 90 by default.
 */
using UnityEngine;

public class ZS_ShowCameraGizmo : MonoBehaviour
{
	[SerializeField] private float   fieldOfView = 90f;
}
