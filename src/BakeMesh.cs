/*
 * Adds an empty Bake entry to the component's inspector context menu.
 */
using UnityEngine;

public class BakeMesh : SharedMonoBehaviour
{
    [ContextMenu("Bake")]
    internal void Bake()
    {
        
    }
}
