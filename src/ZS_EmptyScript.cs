/*
 * A component with no behaviour; only one can be added to a GameObject.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ZS_EmptyScript : MonoBehaviour
{
}
