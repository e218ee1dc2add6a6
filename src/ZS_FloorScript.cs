/*
 * A component with no members of its own, added on top of ZS_MonoBehaviour.
 */
using UnityEngine;

public class ZS_FloorScript : ZS_MonoBehaviour
{
}
