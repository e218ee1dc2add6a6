/*
 * Declares an empty component type deriving from PreAwakeSharedMonoBehaviour.
 */
using UnityEngine;

public class ZS_PreAwakeMonoBehaviour : PreAwakeSharedMonoBehaviour
{
}
