/*
 * An empty component with no fields or methods of its own.
 */
using UnityEngine;

public class ZS_Behaviour_Death : ZS_MonoBehaviour
{
}
