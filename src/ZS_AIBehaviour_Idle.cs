/*
 * Behaviour with no logic of its own; it runs only what the base behaviour does.
 */
using UnityEngine;

public class ZS_AIBehaviour_Idle : ZS_AIBehaviour
{
}
