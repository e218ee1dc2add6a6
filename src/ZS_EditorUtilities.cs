/*
 * An empty subclass of EditorUtilities that adds no members.
 */
using DalvoLin;
using UnityEngine;

public class ZS_EditorUtilities : EditorUtilities
{
	
}
