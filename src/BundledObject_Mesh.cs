/*
 * Non-generic serializable BundledObject of Mesh, for use as a component field.
 */
using System;
using UnityEngine;

[Serializable]
public class BundledObject_Mesh : BundledObject<Mesh> {
}
